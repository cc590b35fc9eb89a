/*
 * Checks the icon helpers. AppIdentity turns a launch target and its display names into an ordered
 * list of slug keys, and IconPack.Key and IconDesign build slugs and letter glyphs.
 * IconGalleryCatalog and IconGalleryItem parse and query a gallery of downloadable packs. Exact
 * strings are pinned, so any change to the slug rules shows up as a list mismatch.
 */
using GarneTo.Core.Icons;

namespace GarneTo.Core.Tests;

public class IconTests
{
    [Fact]
    public void Keys_come_from_the_target_its_names_and_the_curated_concepts()
    {
        // Keys run from most to least specific: the whole target as a slug, the part after the
        // folder prefix, that part without its suffix from the underscore on, its last dotted
        // part, then a curated concept.
        Assert.Equal(
            ["shell-appsfolder-microsoft-windowsterminal-8wekyb3d8bbwe-app", "microsoft-windowsterminal-8wekyb3d8bbwe-app",
             "microsoft-windowsterminal", "windowsterminal", "terminal"],
            AppIdentity.Keys("shell:AppsFolder\\Microsoft.WindowsTerminal_8wekyb3d8bbwe!App"));
        // A path gives the full-path slug, then the file name, then the stem. The extra names add
        // only slugs not yet present, so "Firefox" adds nothing, and the apostrophe becomes a
        // hyphen while the trailing "!" is dropped. A concept closes the list.
        Assert.Equal(
            ["c-program-files-mozilla-firefox-firefox-exe", "firefox-exe", "firefox", "mozilla-s-browser", "globe"],
            AppIdentity.Keys(@"C:\Program Files\Mozilla Firefox\firefox.exe", "Firefox", "Mozilla's browser!"));
        // A classic AppsFolder entry gives its last dotted part; a short one gives nothing.
        Assert.Contains("word", AppIdentity.Keys("shell:AppsFolder\\Microsoft.Office.Word"));
        Assert.Equal(["shell-appsfolder-a-ui", "a-ui"], AppIdentity.Keys("shell:AppsFolder\\A.UI"));
        // A shell folder target gains a spaced concept and a generic one after its two slug forms.
        Assert.Equal(["shell-recyclebinfolder", "recyclebinfolder", "recycle-bin", "trash"], AppIdentity.Keys("shell:RecycleBinFolder"));
    }

    [Fact]
    public void Key_and_StudioFileName_reduce_a_name_to_a_safe_slug()
    {
        Assert.Equal("file-explorer", IconPack.Key("File Explorer"));
        // Slugging trims the name, lower-cases it, collapses runs of punctuation and spaces into
        // single hyphens and keeps non-ASCII letters. Input made only of punctuation gives the
        // empty string.
        Assert.Equal("configurações-2", IconPack.Key("  --Configurações (2)!! "));
        Assert.Equal("", IconPack.Key("!?"));
        // StudioFileName slugs the whole path and appends .png. ChoiceKey only trims and
        // lower-cases, so the inner space stays.
        Assert.Equal("c-windows-explorer-exe.png", AppIdentity.StudioFileName(@"C:\Windows\explorer.exe"));
        Assert.Equal("my app", AppIdentity.ChoiceKey("  My App "));
    }

    [Fact]
    public void IconDesign_takes_letters_initials_and_a_stable_starter()
    {
        // Letters keeps the first two non-space text elements, so an emoji with a skin-tone
        // modifier counts as one.
        Assert.Equal("Ab", IconDesign.Letters(" A b c"));
        Assert.Equal("👍🏽x", IconDesign.Letters("👍🏽 xy"));
        // Initials drops the extension, splits on hyphens and spaces and upper-cases the first
        // letters. A single word gives its first letter upper-cased plus the next one. A name with
        // no letters gives "".
        Assert.Equal("VS", IconDesign.Initials("Visual-Studio Code.exe"));
        Assert.Equal("Zo", IconDesign.Initials("zoom.lnk"));
        Assert.Equal("X", IconDesign.Initials("x"));
        Assert.Equal("", IconDesign.Initials("..."));

        // Starter must return these exact colours for "Ab", so it has to be deterministic for a
        // given text. Text without letters stays unresolved.
        var starter = IconDesign.Starter("Ab");
        Assert.Equal((GlyphKind.Letters, "Ab", "#FBBF24", "#EA580C"), (starter.Glyph, starter.Text, starter.TopColor, starter.BottomColor));
        Assert.True(starter.IsResolved);
        Assert.False(IconDesign.Starter("!").IsResolved);
        // In these cases the glyph kind decides FillsIcon, not the scale.
        Assert.False(new IconDesign { Scale = 1 }.FillsIcon);
        Assert.True(new IconDesign { Glyph = GlyphKind.AppIcon, Scale = 1 }.FillsIcon);
    }

    [Fact]
    public void Catalog_drops_unsafe_or_incomplete_items_and_refuses_bad_json()
    {
        // Only "fluent" survives. Ids with a path part, a leading dot, uppercase letters or a
        // space are dropped, as are nameless items and null entries.
        var catalog = IconGalleryCatalog.Parse("""
            { "items": [
              { "id": "fluent", "name": "Fluent", "source": "fluent.zip", "iconCount": 3 },
              { "id": "../up", "name": "Up", "source": "up.zip" },
              { "id": ".hidden", "name": "Hidden", "source": "h.zip" },
              { "id": "My-Icons", "name": "Mine", "source": "m.zip" },
              { "id": "no source", "name": "Space", "source": "s.zip" },
              { "id": "nameless", "source": "n.zip" },
              null
            ] }
            """);
        Assert.Equal(["fluent"], catalog!.Items.Select(i => i.Id));
        Assert.Equal(3, catalog.Items[0].IconCount);
        // An upper-case "Items" key still counts as the list. Truncated JSON, a null document and
        // an object with no list all give null instead of throwing.
        Assert.Empty(IconGalleryCatalog.Parse("""{ "Items": [] }""")!.Items);
        Assert.Null(IconGalleryCatalog.Parse("{ \"items\": "));
        Assert.Null(IconGalleryCatalog.Parse("null"));
        Assert.Null(IconGalleryCatalog.Parse("{}"));
    }

    [Fact]
    public void Gallery_item_picks_a_summary_compares_versions_counts_coverage_and_resolves_paths()
    {
        // Summary lookup tries the exact language first, then the base language case-insensitively
        // ("DE-ch" finds "de"), then English.
        var item = new IconGalleryItem("p", "P", null, new() { ["de"] = "Hallo", ["fr"] = "Bonjour", ["en"] = "Hello" },
            "1.10", null, null, 0, null, null, "p.zip", ["terminal", "globe"], null, null);
        Assert.Equal("Bonjour", item.SummaryIn("fr"));
        Assert.Equal("Hallo", item.SummaryIn("DE-ch"));
        Assert.Equal("Hello", item.SummaryIn("pt-BR"));
        // With no match and no English, the fallback picks "de" over the earlier-inserted "fr". An
        // empty map gives null.
        Assert.Equal("Hallo", (item with { Summary = new() { ["fr"] = "Salut", ["de"] = "Hallo" } }).SummaryIn("pt"));
        Assert.Null((item with { Summary = [] }).SummaryIn("en"));

        // Versions compare by numeric parts, so 1.10 is newer than 1.9. A leading "v" and a
        // trailing ".0" make no difference. Any version is newer than none, and a missing version
        // is never newer.
        Assert.True(item.IsNewerThan("1.9"));
        Assert.True(item.IsNewerThan(null));
        Assert.False(item.IsNewerThan("v1.10.0"));
        Assert.False((item with { Version = null }).IsNewerThan(null));

        // Covers counts the key groups that share at least one key with the pack, here the first
        // and the third. A pack without keys covers nothing.
        Assert.Equal(2, item.Covers([["terminal", "cmd"], ["nothing"], ["globe", "terminal"]]));
        Assert.Equal(0, (item with { Keys = null }).Covers([["terminal"]]));

        var catalog = new Uri("https://icons.example/packs/catalog.json");
        // A relative source resolves against the catalog's folder, and an absolute URI is kept as
        // it is.
        Assert.Equal("https://icons.example/packs/p/p.zip", IconGalleryItem.Resolve("p/p.zip", catalog).ToString());
        Assert.Equal("file:///tmp/p.zip", IconGalleryItem.Resolve("file:///tmp/p.zip", catalog).ToString());
    }
}
