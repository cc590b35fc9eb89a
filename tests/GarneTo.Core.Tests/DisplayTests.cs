using GarneTo.Core;

namespace GarneTo.Core.Tests;

public class DisplayTests
{
    /// <summary>
    /// Fresh ids each run; the tests only compare identity, never values.
    /// </summary>
    static readonly Guid Work = Guid.NewGuid(), Play = Guid.NewGuid();

    [Fact]
    public void Switch_lowers_the_leaving_workspace_here_and_brings_back_the_entering_one()
    {
        DisplayWindow[] windows =
        [
            new(1, Work, "A", false, false),
            new(2, Work, "A", true, false),   // minimised: stays where it is
            new(3, Work, "B", false, false),  // another display: not lowered here
            new(4, Play, "A", false, true),
            new(5, Play, "B", false, true),
            new(6, Play, "C", false, true),   // C already shows Play
        ];
        // Display "A" leaves Work for Play. The lambda says which workspace each display shows.
        var change = DisplayWorkspaces.Switch(windows, "A", Work, Play, m => m == "C" ? Play : Work);
        // Only window 1 is parked: window 2 is minimised and window 3 sits on another display.
        Assert.Equal([1], change.Park);
        // Bring takes every Play window with its last flag set, whatever display it is on.
        Assert.Equal([4, 5, 6], change.Bring);
        // Window 5 is pulled over from B, which shows Work. Window 6 stays because C already shows
        // Play, and 4 is already here.
        Assert.Equal([5], change.MoveHere);

        // Switching to the workspace already shown lowers nothing.
        Assert.Empty(DisplayWorkspaces.Switch(windows, "A", Play, Play, _ => Play).Park);
    }

    [Fact]
    public void Gather_takes_every_visible_window_of_the_active_workspace()
    {
        DisplayWindow[] windows =
        [
            new(1, Work, "A", false, false),
            new(2, Work, "B", false, false),
            new(3, Work, "B", true, false),
            new(4, Work, "B", false, true),
            new(5, Play, "A", false, false),
            new(6, null, "A", false, false),
        ];
        // Window 2 on another display still counts. Minimised (3), flagged (4), other-owner (5)
        // and owner-less (6) windows are left out.
        Assert.Equal([1, 2], DisplayWorkspaces.Gather(windows, Work));
    }

    [Fact]
    public void Returning_and_Strays_compare_owners_with_what_each_display_shows()
    {
        DisplayWindow[] windows =
        [
            new(1, Work, "A", false, true),
            new(2, Play, "A", false, true),
            new(3, Play, "A", false, false),
            new(4, Work, "A", false, false),
            new(5, null, "B", false, false),
            new(6, Play, "B", true, false),
        ];
        Func<string, Guid> shownOn = m => m == "A" ? Work : Play;
        // Window 2 is flagged too, but display A shows Work, so only 1 returns.
        Assert.Equal([1], DisplayWorkspaces.Returning(windows, shownOn));
        // Owner-less 5 counts as a stray. Minimised 6 and matching 4 do not.
        Assert.Equal([3L, 5L], DisplayWorkspaces.Strays(windows, shownOn).Select(s => s.Handle));
    }

    [Fact]
    public void FullScreen_needs_the_whole_display_within_slack_and_no_caption()
    {
        var monitor = new ScreenArea(0, 0, 1920, 1080);
        // Two pixels past the edges still covers. The same area with a caption (67) does not, and
        // 40 px short (68) does not either.
        Assert.True(FullScreen.Covers(new ScreenArea(-2, 1, 1921, 1082), monitor, false));
        Assert.False(FullScreen.Covers(new ScreenArea(0, 0, 1920, 1080), monitor, true));
        Assert.False(FullScreen.Covers(new ScreenArea(0, 0, 1920, 1040), monitor, false));
        Assert.True(FullScreen.IsShell("WorkerW"));
        Assert.False(FullScreen.IsShell("Chrome_WidgetWin_1"));
        // Contains excludes the right edge. Areas that only touch (73) do not overlap.
        Assert.True(monitor.Contains(0, 1079));
        Assert.False(monitor.Contains(1920, 0));
        Assert.False(monitor.Overlaps(new ScreenArea(1920, 0, 3840, 1080)));
    }
}
