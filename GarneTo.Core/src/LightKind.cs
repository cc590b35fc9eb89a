namespace GarneTo.Core;

/// <summary>Which fitting hangs along the dock's rim.</summary>
public enum LightKind
{
    /// <summary>
    /// Bulb is member zero, so a default fitting reads as Bulb.
    /// </summary>
    Bulb,
    Pumpkin,
    Ghost,
}
