namespace GarneTo.Core;

/// <summary>
/// The wave that opens under the pointer when an icon is made to magnify.
///
/// Only icons of the same grid are joined by it: the running apps and the
/// workspace switcher are grids of the dock's own, a tray is an applet that
/// keeps its size, and the labels are out of the dock entirely — so a
/// monitoring indicator or a tray being wider than an icon is never mistaken
/// for one. Kept here so the behaviour the dock widget draws is the one the
/// test suite asserts rather than a second hand-written copy of it.
/// </summary>
public static class DockMagnification
{
    /// <summary>
    /// How far either side of the pointer the wave reaches, as a multiple of an
    /// icon's own footprint (its size plus the space between icons). Estimated:
    /// small enough that an icon no longer under the cursor is clearly out of
    /// the wave, large enough that the icons either side already show the first
    /// rung of it.
    /// </summary>
    public const double Reach = 2.5;

    /// <summary>How far the wave reaches, in the bar's own coordinates.</summary>
    public static double Range(DockMetrics metrics) => (metrics.IconSize + metrics.IconSpacing) * Reach;

    /// <summary>
    /// How much an icon is scaled, given how far its centre is from the pointer:
    /// the magnified size under the cursor, back to 1 at
    /// <see cref="Range"/> either side of it and on any icon it never reaches.
    /// </summary>
    public static double Scale(double distance, DockMetrics metrics)
    {
        // No magnified size above the rest size, or a zero icon, means no wave; this also guards
        // the divisions below.
        if (metrics.MagnifiedIconSize <= metrics.IconSize || metrics.IconSize <= 0) return 1;
        // Raised cosine: 1 at the pointer, 0.5 at half the range, 0 at the range and beyond, with
        // a flat slope at both ends.
        var amount = (Math.Cos(Math.Min(Math.Abs(distance) / Range(metrics), 1) * Math.PI) + 1) / 2;
        // With icon 52 and magnified 83 the peak is about 1.6, falling to 1 at 2.5 icon footprints
        // away.
        var scale = metrics.MagnifiedIconSize / metrics.IconSize;
        return 1 + (scale - 1) * amount;
    }

    /// <summary>
    /// How far an icon has to move from the layout a still pointer would give it
    /// for that icon's own scale to be worth <paramref name="distance"/>.
    /// Estimated, not derived: an icon is layed out as if it kept the size it has
    /// at rest, so the excess of every icon that magnifies shifts the ones after
    /// it plus how far that one has pulled away from its neighbours — roughly the
    /// distance either way, totalling over the whole of the bar for a pointer in
    /// its middle. Exact at the icon under the pointer (nothing hovering, nothing
    /// to compare with) and outside the wave, where the scale is back to one.
    /// </summary>
    public static double Displacement(double distance, DockMetrics metrics)
    {
        // Same guard as Scale, so no displacement wherever no icon grows.
        if (metrics.MagnifiedIconSize <= metrics.IconSize || metrics.IconSize <= 0) return 0;
        var range = Range(metrics);
        var excess = (metrics.MagnifiedIconSize / metrics.IconSize - 1) / 2;
        // Clamped at the range, so icons beyond the wave all shift by the same full amount.
        var d = Math.Min(Math.Abs(distance), range);
        // Integral of the half excess over the cosine wave: zero at the pointer, excess * range at
        // the edge, because the sine term vanishes at both ends.
        var pulled = excess * (d + (range / Math.PI) * Math.Sin(Math.PI * d / range));
        // The sign follows the side of the pointer the icon is on.
        return distance < 0 ? -pulled : pulled;
    }

    /// <summary>
    /// The most an icon at the end of the bar can be displaced — see
    /// <see cref="Displacement"/> — which is what has to fit between the
    /// window's buffer and the monitor so an icon is never clipped at its side.
    /// </summary>
    public static double MaxDisplacement(DockMetrics metrics) => Math.Abs(Displacement(Range(metrics), metrics));
}
