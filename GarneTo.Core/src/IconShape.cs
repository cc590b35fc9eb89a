namespace GarneTo.Core;

/// <summary>How every icon on the dock is presented.</summary>
public enum IconShape
{
    /// <summary>
    /// Uniform is member zero, so a default shape reads as Uniform.
    /// </summary>
    Uniform,
    Plates,
    Original,
}
