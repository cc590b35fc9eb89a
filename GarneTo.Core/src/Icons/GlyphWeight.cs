namespace GarneTo.Core.Icons;

/// <summary>
/// A letters glyph's boldness — serialized as its lower-cased name, exactly
/// how the web's <c>stripSuffix(design.weight, '_', '')</c> writes it back.
/// Kept in sync with <c>www/pages/everything/icon-lab.js</c>'s
/// <c>GLYPH_WEIGHTS</c>.
/// </summary>
public enum GlyphWeight
{
    /// <summary>
    /// The wire form is the lower-cased name, so renaming a member changes serialized designs.
    /// </summary>
    Regular,
    Semibold,
    Bold,
    Black,
}
