namespace GarneTo.Core;

/// <summary>A screen's rectangle in desktop coordinates, origin at its top-left.</summary>
/// <remarks>
/// Why not <c>System.Windows.Rect</c>: it is WPF's, and Core does not reference WPF. The shell
/// builds one of these from <c>Screen.WorkingArea</c>; the parts—clamping a dragged panel, snapping it to a screen
/// edge—that need no window handle stay here, where they can be tested.</remarks>
public readonly record struct ScreenArea(double Left, double Top, double Right, double Bottom)
{
    /// <summary>True when the point lies on the area (right and bottom edges excluded, so two
    /// areas that touch side by side do not both claim the point between them).</summary>
    public bool Contains(double x, double y) => x >= Left && x < Right && y >= Top && y < Bottom;

    /// <summary>True when the two areas overlap with positive area. Used to find the screen nearest
    /// to a window that has been moved off every screen.</summary>
    public bool Overlaps(ScreenArea other) =>
        other.Left < Right && other.Right > Left && other.Top < Bottom && other.Bottom > Top;
}
