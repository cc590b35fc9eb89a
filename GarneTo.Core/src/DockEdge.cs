namespace GarneTo.Core;

/// <summary>Which screen edge the dock sits on. The names double as the tokens the
/// editor's <c>%ENUM[...]</c> binding writes back into <c>dock.edge</c>.</summary>
public enum DockEdge
{
    /// <summary>
    /// Bottom is member zero, so an unset edge reads as Bottom.
    /// </summary>
    Bottom,
    Left,
    Right,
    Top,
}
