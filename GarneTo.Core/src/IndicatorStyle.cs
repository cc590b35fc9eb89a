namespace GarneTo.Core;

/// <summary>What marks an app that's running but has no window — what macOS calls a dot
/// under the icon.</summary>
public enum IndicatorStyle
{
    /// <summary>
    /// Dot is member zero, so a default indicator reads as Dot.
    /// </summary>
    Dot,
    Dash,
}
