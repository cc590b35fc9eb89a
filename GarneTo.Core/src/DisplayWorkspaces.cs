namespace GarneTo.Core;

/// <summary>
/// Deciding whose windows are where when a monitor's workspace changes.
///
/// Gathering up before the new ones are shown would put all of them on one
/// screen for the instant it takes, so the incoming windows are raised first
/// and the departing ones lowered after them: above the other windows on their
/// own display the whole time, and a screen that either way of this gets
/// recomposed around matches the frame that follows. Where the entering
/// workspace already filled the screen the order is not what shows at all, and
/// the switch runs on the foreground the new workspace was last on rather than
/// on hope.
/// </summary>
public static class DisplayWorkspaces
{
    /// <summary>
    /// What shows this workspace on this monitor and hides what it hides. The
    /// departing windows are lowered before the others are brought up, so another
    /// window on the display shows between the two lists instead of this one's
    /// wallpaper; a switch between two workspaces of the monitor is left to the
    /// others, which raise themselves, so it leaves the list empty and keeps its
    /// order visible.
    /// </summary>
    public static DisplaySwitch Switch(
        IEnumerable<DisplayWindow> windows,
        string monitor,
        Guid leaving,
        Guid entering,
        Func<string, Guid> shownAfter)
    {
        // The input is enumerated once into a list because it is filtered three times below.
        var all = windows.ToList();
        // Re-entering the workspace already shown lowers nothing; otherwise only the leaving
        // workspace's visible, unparked windows on this monitor are lowered.
        var lowered = leaving == entering
            ? []
            : all.Where(w => w.Owner == leaving && w.Monitor == monitor && !w.Minimized && !w.Parked)
                 .Select(w => w.Handle)
                 .ToList();
        // Every parked window of the entering workspace is returned, whatever monitor it sits on.
        var parked = all.Where(w => w.Parked && w.Owner == entering).ToList();
        // Raised are only those parked on another monitor whose own workspace is not already the
        // entering one; a window on this monitor is covered by the parked list alone.
        var raised = parked.Where(w => w.Monitor != monitor && shownAfter(w.Monitor) != entering)
                           .Select(w => w.Handle)
                           .ToList();
        return new DisplaySwitch(
            lowered,
            parked.Select(w => w.Handle).ToList(),
            raised);
    }

    /// <summary>
    /// Running apps found on a workspace that neither lives on that display nor
    /// is shown anywhere. This is a slow pass for external launches and app close
    /// notifications; normal dock/switcher launches place and focus immediately.
    /// </summary>
    public static IEnumerable<(long Handle, Guid Workspace)> Strays(
        IEnumerable<DisplayWindow> windows, Func<string, Guid> shownOn) =>
        windows.Where(w => !w.Minimized && !w.Parked)
               .Select(w => (w.Handle, Shown: shownOn(w.Monitor), w.Owner))
               .Where(w => w.Owner != w.Shown)
               .Select(w => (w.Handle, w.Shown));

    /// <summary>Everything a workspace has anywhere, brought onto the display it is on.</summary>
    public static IReadOnlyList<long> Gather(IEnumerable<DisplayWindow> windows, Guid active) =>
        windows.Where(w => !w.Minimized && !w.Parked && w.Owner is { } o && o == active)
               .Select(w => w.Handle)
               .ToList();

    /// <summary>
    /// Windows put away in the parking lot because their monitor was off, because
    /// they did not belong there, or because their workspace was not shown: the
    /// ones to bring back now that the workspace is.
    /// </summary>
    public static IReadOnlyList<long> Returning(IEnumerable<DisplayWindow> windows, Func<string, Guid> shownOn) =>
        windows.Where(w => w.Parked && w.Owner is { } o && o == shownOn(w.Monitor))
               .Select(w => w.Handle)
               .ToList();
}
