namespace GarneTo.Core;

/// <summary>The glass that carries the dock's background.</summary>
public enum BackgroundKind
{
    /// <summary>
    /// Glass is member zero, so a zero or default value reads as Glass.
    /// </summary>
    Glass,
    Liquid,
    Frosted,
    Gradient,
    Shelf,
    None,
    SystemGlass,
}
