/*
 * Checks dock sizing. DockStyle.Metrics derives every measure from a clamped icon size that a
 * screen grant may cap. DockFit.IconSize picks a size that fits the measured length.
 * DockMagnification gives the hover scale and the sideways shift of icons by their distance from
 * the pointer.
 */
using GarneTo.Core;

namespace GarneTo.Core.Tests;

public class SizingTests
{
    [Fact]
    public void Metrics_derive_every_measure_from_the_icon_size()
    {
        var metrics = new DockStyle().Metrics();
        // The default preference yields a 52-pixel icon that grows to 57 on hover.
        Assert.Equal(new DockMetrics(52, 57, 3, 7, 13) { BottomSpace = 3, IndicatorSize = 3 }, metrics);
    }

    [Fact]
    public void Metrics_clamp_the_preference_and_floor_a_screen_grant()
    {
        // The preference is clamped to 32..96, and the indicator grows with it, from 3 at 52 to 6
        // at 96.
        Assert.Equal(96, new DockStyle { IconSize = 300 }.Metrics().IconSize);
        Assert.Equal(32, new DockStyle { IconSize = 4 }.Metrics().IconSize);
        Assert.Equal(6, new DockStyle { IconSize = 96 }.Metrics().IndicatorSize);
        // A grant below the preference wins, but never below the smallest icon worth drawing;
        // a grant above it changes nothing.
        Assert.Equal(40, new DockStyle().Metrics(40.4).IconSize);
        Assert.Equal(DockFit.MinimumIconSize, new DockStyle().Metrics(1.4).IconSize);
        Assert.Equal(52, new DockStyle().Metrics(70).IconSize);
    }

    [Fact]
    public void Metrics_follow_the_hover_effect_and_bottom_space()
    {
        // Magnify gives 83 at size 52 and 128 at size 96, and None keeps the plain size. Bottom
        // space is clamped to 0..MaxBottomSpace.
        Assert.Equal(78, new DockStyle { HoverScale = 3 }.Metrics().MagnifiedIconSize);
        Assert.Equal(83, new DockStyle { HoverEffect = HoverEffect.Magnify }.Metrics().MagnifiedIconSize);
        Assert.Equal(128, new DockStyle { IconSize = 96, HoverEffect = HoverEffect.Magnify }.Metrics().MagnifiedIconSize);
        Assert.Equal(52, new DockStyle { HoverEffect = HoverEffect.None }.Metrics().MagnifiedIconSize);
        Assert.Equal(DockStyle.MaxBottomSpace, new DockStyle { BottomSpace = 100 }.Metrics().BottomSpace);
        Assert.Equal(0, new DockStyle { BottomSpace = -5 }.Metrics().BottomSpace);
    }

    [Fact]
    public void IconSize_shrinks_to_fit_grows_toward_the_preference_and_ignores_no_measurement()
    {
        // With the third argument at 1300 against 1000, 52 shrinks to 40 (52 × 1000 / 1300).
        // Growing from 40 stops at 48 with 800 of 1000, reaches the preference when there is room
        // to spare and never exceeds it. A zero measurement keeps the current size.
        Assert.Equal(40, DockFit.IconSize(52, 52, 1300, 1000));
        Assert.Equal(DockFit.MinimumIconSize, DockFit.IconSize(52, 52, 10000, 100));
        Assert.Equal(48, DockFit.IconSize(40, 52, 800, 1000));
        Assert.Equal(52, DockFit.IconSize(40, 52, 400, 1000));
        Assert.Equal(52, DockFit.IconSize(60, 52, 400, 1000));
        Assert.Equal(40, DockFit.IconSize(40, 52, 0, 1000));
    }

    [Fact]
    public void Magnification_peaks_under_the_pointer_and_fades_out_at_its_range()
    {
        var metrics = new DockMetrics(IconSize: 52, MagnifiedIconSize: 80, IconSpacing: 8);
        // Here the range is 150. The scale peaks at 80/52 under the pointer, is halfway back to 1
        // at half the range, and is 1 beyond it.
        var range = DockMagnification.Range(metrics);
        Assert.Equal(150, range);
        Assert.Equal(80 / 52.0, DockMagnification.Scale(0, metrics), 9);
        Assert.Equal(1 + (80 / 52.0 - 1) / 2, DockMagnification.Scale(-range / 2, metrics), 9);
        Assert.Equal(1, DockMagnification.Scale(range * 2, metrics), 9);
        Assert.Equal(1, DockMagnification.Scale(0, metrics with { MagnifiedIconSize = 52 }));

        // The shift is zero under the pointer and settles at ±(peak − 1) / 2 × range far away. An
        // icon size of zero gives zero.
        Assert.Equal(0, DockMagnification.Displacement(0, metrics));
        var edge = (80 / 52.0 - 1) / 2 * range;
        Assert.Equal(edge, DockMagnification.MaxDisplacement(metrics), 9);
        Assert.Equal(-edge, DockMagnification.Displacement(-range * 3, metrics), 9);
        Assert.Equal(0, DockMagnification.Displacement(40, metrics with { IconSize = 0 }));
    }
}
