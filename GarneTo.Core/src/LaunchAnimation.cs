namespace GarneTo.Core;

/// <summary>The motion an icon makes when you launch it.</summary>
public enum LaunchAnimation
{
    /// <summary>
    /// Bounce is member zero, so a default animation reads as Bounce.
    /// </summary>
    Bounce,
    Pulse,
    Shake,
}
