namespace GarneTo.Core.Icons;

/// <summary>
/// What a glyph is made of — the native port's answer to the web Icon Lab's
/// letters / picture / pack-icon trio. The wire names are the start of the
/// source strings the icon generator's <c>parseGlyphSource()</c> reads, so
/// <see cref="IconDesigns"/> can serialize a design block byte-identically.
/// Kept in sync with <c>www/pages/everything/icon-lab.js</c>'s
/// <c>GLYPH_KINDS</c>.
/// </summary>
public enum GlyphKind
{
    /// <summary>Wire name <c>letters</c> → <c>letters:</c>, payload is the text.</summary>
    Letters,

    /// <summary>Wire name <c>picture</c> → <c>picture:</c>, payload is an asset
    /// path. On Solstice that path is a bundled <c>resources://</c> seed icon;
    /// there is no Solstice picture-upload UI, so the editor only ever
    /// writes that form (the reader still resolves any other path or URL).</summary>
    Picture,

    /// <summary>Wire name <c>appicon</c> → <c>appicon:</c>, payload is an app id
    /// (the native-only kind — a glyph may borrow another app's own icon; an
    /// app can never borrow a glyph).</summary>
    AppIcon,

    /// <summary>Wire name <c>packicon</c> → <c>packicon:</c>, payload is an icon
    /// name in the renderer's own system pack — shown by name rather than by its
    /// opaque id.</summary>
    PackIcon,

    /// <summary>No glyph yet: a fresh design draws nothing until one is picked.</summary>
    Empty,
}
