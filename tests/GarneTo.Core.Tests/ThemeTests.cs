/*
 * Checks bar themes. BarThemes.Named finds regular and seasonal presets by id, with a fallback.
 * BarThemes.Customized applies a ThemeCustomization, returning the preset itself when nothing is
 * set and a new theme otherwise. DockStyle keeps one customization per theme id and applies only
 * the chosen theme's.
 */
using GarneTo.Core;

namespace GarneTo.Core.Tests;

public class ThemeTests
{
    [Fact]
    public void Named_finds_regular_and_seasonal_ids_and_falls_back_to_the_first_regular_theme()
    {
        Assert.Equal("Midnight", BarThemes.Named("midnight").Name);
        Assert.Equal("Christmas", BarThemes.Named("christmas").Name);
        // An unknown id falls back to the first regular theme, which is also the default id, so an
        // id that names no preset still loads a theme.
        Assert.Same(BarThemes.Regular[0], BarThemes.Named("gone-since-last-version"));
        Assert.Equal(BarThemes.DefaultId, BarThemes.Regular[0].Id);
    }

    [Fact]
    public void Customized_with_nothing_set_returns_the_preset_itself()
    {
        var midnight = BarThemes.Named("midnight");
        // A null customization behaves like an empty one and returns the very same instance.
        Assert.Same(midnight, BarThemes.Customized(midnight, new ThemeCustomization()));
        Assert.Same(midnight, BarThemes.Customized(midnight, null!));
    }

    [Fact]
    public void Customized_border_and_glow_toggles_clear_or_force_their_colours()
    {
        // Switching border and glow off clears their colours and sets the border width to zero.
        var off = BarThemes.Customized(BarThemes.Named("neon"), new ThemeCustomization { ShowsBorder = false, ShowsGlow = false });
        Assert.Null(off.BorderHex);
        Assert.Equal(0, off.BorderWidth);
        Assert.Null(off.GlowHex);

        // Forced on for a preset without colours: the built-in defaults, and the width floor.
        var on = BarThemes.Customized(BarThemes.Named("native"), new ThemeCustomization { ShowsBorder = true, ShowsGlow = true, BorderWidth = 0.2 });
        Assert.Equal("#FFFFFF", on.BorderHex);
        Assert.Equal(0.5, on.BorderWidth);
        Assert.Equal("#00E5FF", on.GlowHex);

        // A colour picked for plain glass turns it into frosted glass of that colour.
        var tinted = BarThemes.Customized(BarThemes.Named("native"), new ThemeCustomization { TopHex = "#112233" });
        Assert.Equal(ThemeBackground.Frosted("#112233", 0.55), tinted.Background);
        Assert.True(tinted.UsesSystemGlass);
    }

    [Fact]
    public void Customized_clears_a_seasonal_part_on_a_copy_and_leaves_the_catalogue_alone()
    {
        var christmas = BarThemes.Named("christmas");
        var custom = BarThemes.Customized(christmas, new ThemeCustomization { ShowsSnowfall = false, ShowsLights = false });

        // Without snowfall and lights, the particles and light colours go, but the lights object
        // and the snow edge cover remain, and the theme stops animating. The catalogue instance
        // keeps its snow and its four colours.
        Assert.Null(custom.Decoration!.Particles);
        Assert.Empty(custom.Decoration.LightColours);
        Assert.NotNull(custom.Decoration.Lights);
        Assert.Equal(EdgeCoverKind.Snow, custom.Decoration.EdgeCover);
        Assert.False(custom.IsAnimated);
        Assert.Equal(ParticleKind.Snow, christmas.Decoration!.Particles);
        Assert.Equal(4, christmas.Decoration.LightColours.Count);

        // A plain theme has no decoration whatever the toggles say.
        Assert.Null(BarThemes.Customized(BarThemes.Named("paper"), new ThemeCustomization { ShowsSnowCap = true }).Decoration);
    }

    [Fact]
    public void EffectiveTheme_applies_only_the_chosen_themes_customization()
    {
        var style = new DockStyle { ThemeId = "neon" };
        Assert.Same(BarThemes.Named("neon"), style.EffectiveTheme());

        // CustomizationFor creates and stores an entry on first use and hands back that same
        // object later, so setting a flag on it edits the style.
        style.CustomizationFor("neon").ShowsGlow = false;
        style.CustomizationFor("rocket").ShowsBorder = false;
        Assert.Same(style.CustomizationFor("neon"), style.ThemeCustomizations["neon"]);

        // The rocket entry is ignored because neon is chosen, and neon keeps its border while
        // losing its glow.
        var theme = style.EffectiveTheme();
        Assert.Null(theme.GlowHex);
        Assert.Equal("#FF2BD6", theme.BorderHex);
    }
}
