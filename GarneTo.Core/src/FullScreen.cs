namespace GarneTo.Core;

/// <summary>
/// Whether a window has taken over a screen.
///
/// Only the dock's retreat is decided here — it has no notion of what is
/// running, only of whether something covers the display it is on. The idler
/// has its own test, because "busy" there is about the machine rather than
/// about a window.
/// </summary>
public static class FullScreen
{
    /// <summary>
    /// How far a window may fall short of its display in any direction and still be
    /// taken for one that fills it. A flipped or scaled window comes back a shade
    /// off, and treating that as a full screen app would retract the bar under the
    /// computer rather than save anything.
    /// </summary>
    public const double Slack = 2;

    /// <summary>
    /// Whether a window amounts to a full screen app.
    ///
    /// It must cover the whole display — within <see cref="Slack"/> on every side —
    /// and it must have no caption, because a window
    /// with one was not put to the screen on purpose and retracting the bar under it
    /// would be a worse guess than leaving the dock where it is. A window sized out of
    /// the way onto another display cannot look like this either way.
    /// </summary>
    public static bool Covers(ScreenArea window, ScreenArea monitor, bool hasCaption)
        => !hasCaption
           && Math.Abs(window.Left - monitor.Left) <= Slack
           && Math.Abs(window.Top - monitor.Top) <= Slack
           && Math.Abs(window.Right - monitor.Right) <= Slack
           && Math.Abs(window.Bottom - monitor.Bottom) <= Slack;

    /// <summary>
    /// The windows that only ever show the desktop behind them.
    ///
    /// Windows covers the whole screen with WorkerW and Progman for the wallpaper
    /// and icons, and with Shell_TrayWnd and Shell_SecondaryTrayWnd for the taskbars.
    /// Without ignoring them the dock would always find something "on" its display
    /// and never come back.
    /// </summary>
    public static bool IsShell(string windowClass) =>
        windowClass is "Progman" or "WorkerW" or "Shell_TrayWnd" or "Shell_SecondaryTrayWnd";
}
