/*
 * Immutable record describing a bar's visual theme: a background, corner scale, and optional
 * border, glow, indicator, separator, reflections and decoration, plus two derived flags.
 */
using GarneTo.Core;

namespace GarneTo.Core;

public sealed record BarTheme(
    string Id,
    string Name,
    ThemeBackground Background,
    double CornerRadiusScale = 0.4,
    string? BorderHex = null,
    double BorderWidth = 0,
    string? GlowHex = null,
    bool ShowsReflections = false,
    string? IndicatorHex = null,
    string? SeparatorHex = null,
    ThemeDecoration? Decoration = null)
{
    /// <summary>
    /// A null Decoration counts as not animated.
    /// </summary>
    public bool IsAnimated => Decoration?.IsAnimated ?? false;
    /// <summary>
    /// Frosted backgrounds count as system glass too.
    /// </summary>
    public bool UsesSystemGlass => Background.Kind is BackgroundKind.SystemGlass or BackgroundKind.Frosted;
}
