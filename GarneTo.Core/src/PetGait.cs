namespace GarneTo.Core;

/// <summary>How fast a pet moves. Also drives its look, both because a sprite can show
/// speed and because an animal carries itself differently moving fast.</summary>
public enum PetGait
{
    /// <summary>
    /// Sitting is member zero, so a default gait reads as Sitting.
    /// </summary>
    Sitting,
    Walking,
    Running,
}
