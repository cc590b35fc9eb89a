using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace GarneTo.Core.Icons;

/// <summary>
/// A user-designed replacement for a package's icon.
///
/// The design is what the icon editor saved: which glyph, what it says, and
/// the tile behind it. It is deliberately flat data JSON can hold.
/// </summary>
public sealed record IconDesign
{
    /// <summary>The largest accepted grapheme count for <see cref="GlyphKind.Letters"/>.</summary>
    public const int MaxLetters = 2;

    /// <summary>
    /// The gradient palette every new icon is drawn from, as top and bottom stops.
    /// </summary>
    public static readonly (string Top, string Bottom)[] Palettes =
    [
        ("#3B82F6", "#1D4ED8"), // blue
        ("#22D3EE", "#0E7490"), // cyan
        ("#34D399", "#047857"), // emerald
        ("#FBBF24", "#EA580C"), // amber
        ("#FB7185", "#E11D48"), // rose
        ("#F472B6", "#A21CAF"), // pink
        ("#A78BFA", "#6D28D9"), // violet
        ("#475569", "#0F172A"), // slate
    ];

    /// <summary>How to draw it.</summary>
    public GlyphKind Glyph { get; init; } = GlyphKind.Empty;

    /// <summary>
    /// What the glyph says: the letters, or the glyph's name when it is a
    /// glyph from a pack.
    /// </summary>
    public string Text { get; init; } = "";

    /// <summary>The pack the glyph came from. Empty when unknown.</summary>
    public string Pack { get; init; } = "";

    /// <summary>The tile's top (light) stop, as <c>#RRGGBB</c>.</summary>
    public string TopColor { get; init; } = "#3B82F6";

    /// <summary>The tile's bottom (deep) stop.</summary>
    public string BottomColor { get; init; } = "#1D4ED8";

    /// <summary>The gradient's angle, in degrees.</summary>
    public double Angle { get; init; }

    /// <summary>The colour the glyph is filled with.</summary>
    public string InkColor { get; init; } = "#FFFFFF";

    /// <summary>How bold the glyph is drawn.</summary>
    public GlyphWeight Weight { get; init; } = GlyphWeight.Black;

    /// <summary>
    /// How much of the tile the glyph fills: <c>1</c> reaches the edges, a
    /// smaller value leaves a margin around it.
    /// </summary>
    public double Scale { get; init; } = 0.55;

    /// <summary>Whether the tile is drawn with a gloss.</summary>
    public bool Gloss { get; init; } = true;

    /// <summary>True when the glyph reaches the tile's edges.</summary>
    [JsonIgnore]
    public bool FillsIcon => Glyph != GlyphKind.Empty && Scale >= 0.99;

    /// <summary>True once there is something worth drawing.</summary>
    [JsonIgnore]
    public bool IsResolved => Glyph switch
    {
        GlyphKind.AppIcon => true,
        GlyphKind.PackIcon => Pack.Length > 0 && Text.Length > 0,
        _ => Text.Length > 0,
    };

    /// <summary>
    /// The icon's content: <paramref name="text"/> without whitespace, cut to
    /// at most <see cref="MaxLetters"/> graphemes. A grapheme is never cut in two.
    /// </summary>
    public static string Letters(string text)
    {
        // Whitespace is not content.
        var enumerator = StringInfo.GetTextElementEnumerator(
            new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray()));
        var letters = "";
        for (var i = 0; i < MaxLetters && enumerator.MoveNext(); i++)
            letters += enumerator.GetTextElement();
        return letters;
    }

    /// <summary>
    /// The two-letter initials of an application's name, for the editor's
    /// starting point: the first letters of its first two words, or the first
    /// two letters of a single word. A trailing <c>.app</c>, <c>.exe</c> or
    /// <c>.lnk</c> is ignored.
    /// </summary>
    public static string Initials(string name)
    {
        // Each extension is tried once, in this order. "x.exe.app" loses both, but "x.app.exe"
        // keeps ".app".
        foreach (var extension in new[] { ".app", ".exe", ".lnk" })
        {
            if (name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                name = name[..^extension.Length];
            }
        }

        var words = Words(name);
        // An empty or punctuation-only name has no initials, so its starter design is not
        // IsResolved.
        if (words.Length == 0) return "";
        var first = words[0];
        // Two words give two capitals ("Visual Studio" gives "VS"). One word gives a capital and a
        // lowercase letter ("zoom" gives "Zo"). A one-char word gives one letter.
        return words.Length >= 2
            ? $"{char.ToUpperInvariant(first[0])}{char.ToUpperInvariant(words[1][0])}"
            : $"{char.ToUpperInvariant(first[0])}{(first.Length > 1 ? char.ToLowerInvariant(first[1]).ToString() : "")}";
    }

    /// <summary>
    /// The starting design for a fresh package icon: its initials on a colour
    /// picked by a stable hash of its name into <see cref="Palettes"/>, so an
    /// application keeps its colour across refreshes.
    /// </summary>
    public static IconDesign Starter(string name)
    {
        // A plain sum of UTF-16 code units gives the same value on every run, unlike
        // string.GetHashCode. Anagrams share a colour.
        var hash = name.Aggregate(0, (total, c) => total + c);
        // Masking the sign bit keeps the index non-negative if the sum has wrapped, since % of a
        // negative int is negative. "Ab" gives 65 + 98 = 163, and 163 % 8 = 3, the amber pair.
        var (top, bottom) = Palettes[(hash & int.MaxValue) % Palettes.Length];
        return new IconDesign
        {
            Glyph = GlyphKind.Letters,
            Text = Initials(name),
            TopColor = top,
            BottomColor = bottom,
        };
    }

    private static string[] Words(string text)
    {
        var words = new List<string>();
        var start = -1;
        // The extra pass at i == Length counts as outside, which closes a word that runs to the
        // end of the text.
        for (var i = 0; i <= text.Length; i++)
        {
            // Any non-letter, non-digit char separates words, so "Visual-Studio" yields two.
            var inside = i < text.Length && char.IsLetterOrDigit(text[i]);
            if (inside && start < 0)
            {
                start = i;
            }
            else if (!inside && start >= 0)
            {
                words.Add(text[start..i]);
                start = -1;
            }
        }
        return words.ToArray();
    }
}
