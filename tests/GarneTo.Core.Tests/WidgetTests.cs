/*
 * Checks dock widgets. DockWidget.Create fills in defaults for each kind, and StyleKey maps kinds
 * to style keys. WidgetStyle.Decode checks a style manifest against its folder and repairs faint
 * ink. WidgetContrast computes contrast ratios and the smallest ink change that reaches a target.
 */
using GarneTo.Core;
using GarneTo.Core.Icons;
using static GarneTo.Core.Icons.WidgetContrast;

namespace GarneTo.Core.Tests;

public class WidgetTests
{
    [Fact]
    public void Create_takes_the_kinds_defaults_and_SetSpan_keeps_within_its_bounds()
    {
        var weather = DockWidget.Create(WidgetKind.Weather, "Weather", "forecast");
        // The defaults differ by kind: weather spans 3, calendar 2, and the timer 1 with five
        // preset minute values.
        Assert.Equal(("Weather", "forecast", 3), (weather.Name, weather.Settings.Style, weather.Span));
        Assert.Equal(2, DockWidget.Create(WidgetKind.Calendar, "Calendar").Span);
        var timer = DockWidget.Create(WidgetKind.Timer, "Timer");
        Assert.Equal([5, 10, 15, 25, 45], timer.Settings.PresetMinutes);
        Assert.Equal(1, timer.Span);

        // For the timer, SetSpan keeps the span between 1 and 3.
        timer.SetSpan(9);
        Assert.Equal(3, timer.Span);
        timer.SetSpan(0);
        Assert.Equal(1, timer.Span);
    }

    [Fact]
    public void StyleKey_names_each_kind_and_falls_back_to_the_name()
    {
        Assert.Equal("timeProgress", WidgetKind.TimeProgress.StyleKey());
        Assert.Equal("reminders", WidgetKind.Todo.StyleKey());
        // An unmapped value falls back to the enum's name, which for an undefined value is its
        // number.
        Assert.Equal("99", ((WidgetKind)99).StyleKey());
    }

    [Fact]
    public void Decode_fixes_faint_ink_and_drops_tones_whose_artwork_is_outside_the_folder()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var folder = Directory.CreateDirectory(Path.Combine(root, "blue")).FullName;
        File.WriteAllText(Path.Combine(folder, "light.png"), "");
        File.WriteAllText(Path.Combine(folder, "dark.png"), "");
        File.WriteAllText(Path.Combine(root, "outside.png"), "");
        // The manifest gives a slice of 0.9, an unknown weight name and a default tone that points
        // outside the folder. Decode is expected to turn these into 0.5, Semibold and "dark".
        var manifest = new WidgetStyle.Manifest([0.1, 0.1, 0.8, 0.8], null, 0.9, "glow", null, "nonsense", "outside",
            new()
            {
                ["light"] = new("light.png", "#BBBBBB", null, null, ["#FFFFFF", "#F0F0F0"]),
                ["dark"] = new("dark.png", "#444444", "#FFFFFF", null, ["#000000", "not a colour"]),
                ["outside"] = new("../outside.png", "#000000", null, null, ["#FFFFFF"]),
                ["bare"] = new("light.png", "#000000", null, null, []),
            },
            new() { ["clock"] = "light", ["music"] = "outside" });

        var style = WidgetStyle.Decode(manifest, folder)!;
        // A tone whose artwork leaves the folder, or whose surface list is empty, is dropped,
        // which leaves dark and light.
        Assert.Equal(["dark", "light"], style.Tones.Keys.Order());
        Assert.Equal("dark", style.DefaultTone);
        Assert.Equal((WidgetStyle.Effects.Glow, WidgetStyle.Weights.Semibold, 0.5), (style.Effect, style.Weight, style.Slice));
        Assert.Equal([0.1, 0.1, 0.8, 0.8], style.Bounds);

        // The ink #BBBBBB is too faint on the light surfaces, so it is darkened until each reaches
        // 4.5:1. With no secondary given, the secondary equals the ink.
        var light = style.ToneFor("clock");
        Assert.True(light.Ink.R < 0xBB);
        Assert.All(light.Surfaces, s => Assert.True(Ratio(light.Ink, s) >= 4.5));
        Assert.Equal(light.Ink, light.Secondary);
        // A widget mapped to a dropped tone gets the default tone's instance. Dark ink is
        // lightened to at least 4.5:1 against black, and the artwork path becomes a full path
        // inside the folder.
        var dark = style.ToneFor("music");
        Assert.Same(style.Tones["dark"], dark);
        Assert.True(dark.Ink.R > 0x44 && Ratio(dark.Ink, Rgb.Black) >= 4.5);
        Assert.Equal(Rgb.White, dark.Secondary);
        Assert.Equal(Path.Combine(folder, "dark.png"), dark.Base);

        // With only the escaping tone left, Decode gives null.
        Assert.Null(WidgetStyle.Decode(manifest with { Tones = new() { ["outside"] = manifest.Tones!["outside"] } }, folder));
        Directory.Delete(root, true);
    }

    [Fact]
    public void Ink_keeps_readable_ink_and_otherwise_moves_it_the_least_that_reads()
    {
        var white = Rgb.White;
        // Ink that already reaches 4.5:1 on white comes back unchanged.
        Assert.Equal(new Rgb(0x33, 0x66, 0x99), Ink(new Rgb(0x33, 0x66, 0x99), [white], 4.5));

        var orange = new Rgb(0xFF, 0x99, 0x00);
        var fixedInk = Ink(orange, [white], 4.5);
        // Darkened only just enough: still orange, not black.
        Assert.InRange(Ratio(fixedInk, white), 4.5, 4.6);
        // Blue stays at zero and red above green, so the hue survives the darkening.
        Assert.True(fixedInk.R > fixedInk.G && fixedInk.B == 0);

        // Neither black nor white reaches 10:1 on both surfaces; black reads better on the worse one.
        Assert.Equal(Rgb.Black, Ink(orange, [white, new Rgb(0x77, 0x77, 0x77)], 10));
        // Black on white is the 21:1 maximum of the WCAG contrast formula.
        Assert.Equal(21, Ratio(Rgb.Black, white), 6);

        // Parse needs a leading "#" and six hex digits in either case; anything else, or null,
        // gives null.
        Assert.Equal(new Rgb(0x12, 0xAB, 0x34), Rgb.Parse("#12ab34"));
        Assert.Null(Rgb.Parse("12AB34"));
        Assert.Null(Rgb.Parse("#12AB3G"));
        Assert.Null(Rgb.Parse(null));
    }
}
