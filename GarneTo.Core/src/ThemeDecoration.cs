namespace GarneTo.Core;

/// <summary>
/// Everything one theme adds beside its background: whatever is falling over the dock, whatever sits
/// against its edge, whatever hangs along it like fairy lights, and whether the dock itself is hard
/// sweets.
/// </summary>
/// <remarks>
/// The shell paints the scene from this list and nothing else, so a leftover value from an earlier
/// theme decorates a dock no theme asked for. An empty decoration repaints as empty, not as nothing.</remarks>
public sealed record ThemeDecoration(
    ParticleKind? Particles = null,
    EdgeCoverKind? EdgeCover = null,
    IReadOnlyList<string>? Lights = null,
    LightKind Light = LightKind.Bulb,
    string? Stripes = null,
    bool Candies = false)
{
    /// <summary>
    /// Settable, so <see cref="BarThemes.Customized"/> can clear one part on its own copy of a
    /// catalogue decoration.
    /// </summary>
    public ParticleKind? Particles { get; set; } = Particles;
    public EdgeCoverKind? EdgeCover { get; set; } = EdgeCover;
    public IReadOnlyList<string>? Lights { get; set; } = Lights;

    /// <summary>The bulb colours; empty when the theme brings none.</summary>
    public IReadOnlyList<string> LightColours => Lights ?? Array.Empty<string>();

    /// <summary>Whether anything here moves or blinks—what the artwork's per-frame signal is for.</summary>
    public bool IsAnimated =>
        Particles is not null || LightColours.Count > 0 || EdgeCover is EdgeCoverKind.Santa or EdgeCoverKind.Halo;

    /// <summary>Whether the theme decorates nothing at all.</summary>
    public bool IsEmpty =>
        Particles is null && EdgeCover is null && LightColours.Count == 0 && Stripes is null && !Candies;
}
