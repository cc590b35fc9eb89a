namespace GarneTo.Core;

/// <summary>
/// What icon the bar can be, once the space it had to live in is known.
///
/// A dock changes its icon size when its table is romped on, never when its width
/// changes: <c>DockWindow.Pin</c> resizes the window the instant an icon is added or
/// removed, and <c>Fit</c> winding into its own measurements had to be held off or
/// it would answer the first shrink with a smaller icon (see the note beside the
/// pinning guard in DockWindow). This is that idea taken one decision further.
///
/// The other finding it encodes is about where icon size has to live: a window
/// that never shows its own size either. A window the compositor fits can only
/// ask for what it wants and draw at whatever it is given back — a 48-device-pixel
/// icon in a 20-pixel bar, on a 1.5 scale of a 1470 pixel screen, whatever the
/// preferences say, because every measurement in <c>DockWindow</c> is already
/// divided by that scale when it is handed over and the window system is free to
/// apply the factor a second time. So this is an answer to that answer: the size
/// the bar needs so that the panel it draws opens at the width the compositor
/// put it at.
/// What the launch bounces were doing before they went: rather than abandon a
/// proposed icon size for a slightly smaller answer, step down one rung at a time
/// and settle for the finest icon that actually fits. The one difference is that
/// settling now has a floor — the icons stop there instead of collapsing into
/// invisibility, which is what the unguarded loop was capable of on a narrow
/// enough screen.
/// </summary>
public static class DockFit
{
    /// <summary>The smallest icon worth drawing: below this the bar is decoration, not navigation.</summary>
    public const double MinimumIconSize = 16;

    /// <summary>
    /// How much of the given screen the bar's icons are asked to gain back where
    /// there is room — the rest is measurement error, not growth. It is not a
    /// stylistic allowance: the icon grid is the bar's width in pixels divided by
    /// the scale, and a view has no scale of its own, so a size that fits before
    /// the conversion is a view or two wider than what was granted after it, and
    /// the window beyond the granted width crosses the monitor edge into the next
    /// screen, which holds its own bar. A 92-pixel icon came out of 45 points at
    /// 1.5 — 137.9 pixels against a 2538 pixel bar, three views and an edge — so
    /// the compositor split that bar between the two screens and no icon was
    /// wide enough to touch. Kept deliberately 3% short of that fit:
    /// icons grew to feel where a screen is mostly left empty and stop a
    /// pixel-rounding error short of the edge.
    /// </summary>
    public const double GrowthShare = 0.97;

    /// <summary>
    /// The icon size to use, given the bar as it was laid out at
    /// <paramref name="current"/> (icon size, bar length) and what the screen offers.
    ///
    /// Where growth is needed the size is bounded before any measurement at all:
    /// the bar is one icon cell longer than <paramref name="current"/> per icon and
    /// the space above it is fixed, so a new icon size can make the bar longer by at
    /// most the cells those icons take — one growth step per icon. An icon admitted
    /// on that bound alone reaches its step before the next Fit can measure the
    /// result and raise it for real, so the loop that did this bounces: icons grew
    /// while spare space stayed behind, then every size came back off.
    /// </summary>
    public static double IconSize(double current, double preferred, double barLength, double available)
    {
        // Nothing proposed has not been measured, and no bar is no basis to size one on.
        if (barLength <= 0 || available <= 0 || current <= 0)
            return current;
        // Too long for the screen: shrink in proportion, never below the minimum nor above the
        // preference. A 52-point icon on a 1300-point bar with 1000 available gives floor(40.0) =
        // 40.
        if (barLength > available)
            return Math.Min(preferred, Math.Max(MinimumIconSize, Math.Floor(current * available / barLength)));
        // Already at or past the preference with room to spare: snap back to the preference rather
        // than grow beyond it.
        if (current >= preferred)
            return preferred;
        // Growth only uses 97% of the proportional fit. At 40 points, bar 800, available 1000:
        // floor(40 * 1000 * 0.97 / 800) = 48.
        var grown = Math.Floor(current * available * GrowthShare / barLength);
        // Never shrinks here, since the bar already fits, and never passes the preference.
        return Math.Min(preferred, Math.Max(current, grown));
    }
}
