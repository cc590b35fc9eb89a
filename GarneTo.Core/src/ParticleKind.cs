namespace GarneTo.Core;

/// <summary>The seasonal particle wallpaper. <c>Fog</c> is the original ground mist,
/// kept for Solstice's "Haunt the dock" toggle.</summary>
public enum ParticleKind
{
    /// <summary>
    /// Snow is member zero; Fog must stay for the Haunt toggle.
    /// </summary>
    Snow,
    Bats,
    Fog,
    Leaves,
}
