namespace GarneTo.Core;

/// <summary>What the system taskbar does, for the desktop environments that have one.</summary>
public enum TaskbarMode
{
    /// <summary>Leave it alone.</summary>
    Keep,
    /// <summary>Auto-hide it, so it stops covering the panel's edge.</summary>
    AutoHide,
    /// <summary>Remove it.</summary>
    Hidden,
}
