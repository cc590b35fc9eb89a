namespace GarneTo.Core;

/// <summary>
/// The background the renderer lays behind the dock, with the fallback paint beneath any of it that
/// fails or is switched off.
/// </summary>
public sealed record ThemeBackground(
    BackgroundKind Kind,
    string? Top = null,
    string? Bottom = null,
    double Opacity = 1)
{
    /// <summary>The aurora pane. No further fields of its own.</summary>
    public static readonly ThemeBackground Glass = new(BackgroundKind.Glass);

    /// <summary>The dock's pre-theme background: a subtle dark translucent fill, patterned on its
    /// base style block, so a theme leaving <c>Background</c> unset looks exactly as before.</summary>
    public static readonly ThemeBackground None = new(BackgroundKind.None);

    /// <summary>
    /// The tint goes in Top and Bottom stays null. With a null tint HasOpacity is false, so the
    /// opacity passed here is ignored.
    /// </summary>
    public static ThemeBackground Liquid(string? tint, double opacity) => new(BackgroundKind.Liquid, tint, null, opacity);
    /// <summary>
    /// Frosted also keeps its tint in Top, but HasOpacity is true whether or not a tint is given.
    /// </summary>
    public static ThemeBackground Frosted(string? tint, double opacity) => new(BackgroundKind.Frosted, tint, null, opacity);
    /// <summary>
    /// Both colours count here, since HasBottom is true only for Gradient and Shelf.
    /// </summary>
    public static ThemeBackground Gradient(string? top, string? bottom, double opacity) => new(BackgroundKind.Gradient, top, bottom, opacity);
    public static ThemeBackground Shelf(string? top, string? bottom, double opacity) => new(BackgroundKind.Shelf, top, bottom, opacity);

    /// <summary>Whether <see cref="Opacity"/> means anything for this kind—Liquid only when it
    /// has a tint.</summary>
    public bool HasOpacity => Kind switch
    {
        BackgroundKind.Liquid => Top is not null,
        BackgroundKind.Frosted or BackgroundKind.Gradient or BackgroundKind.Shelf => true,
        _ => false,
    };

    /// <summary>Whether <see cref="Bottom"/> means anything for this kind.</summary>
    public bool HasBottom => Kind is BackgroundKind.Gradient or BackgroundKind.Shelf;
}
