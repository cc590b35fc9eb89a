using System.Text.RegularExpressions;

namespace GarneTo.Core.Icons;

/// <summary>One icon pack as the catalog describes it. Everything but the identity fields
/// is optional display material: a catalog that omits it is not a broken catalog.</summary>
public sealed record IconGalleryItem(
    string Id,
    string Name,
    string? Author,
    /// <summary>Descriptions keyed by language tag.</summary>
    Dictionary<string, string>? Summary,
    string? Version,
    string? PublishedAt,
    string? ModifiedAt,
    int IconCount,
    /// <summary>Catalog metadata: one color the consumer may tint this pack's card with.</summary>
    string? Accent,
    /// <summary>Catalog-relative or absolute URLs.</summary>
    IReadOnlyList<string>? Previews,
    /// <summary>Catalog-relative or absolute URL of this pack's package.</summary>
    string Source,
    IReadOnlyList<string>? Keys,
    string? Sha256,
    long? Size)
{
    /// <summary>The description for `language`: the exact tag, then an entry sharing its
    /// primary subtag (`de-CH` serves a `de` entry), then `en`, then the ordinally first
    /// text; null when the catalog offers none.</summary>
    public string? SummaryIn(string language)
    {
        if (Summary == null || Summary.Count <= 0) return null;
        if (Summary.TryGetValue(language, out var exact)) return exact;
        foreach (var (code, text) in Summary)
        {
            // Both sides are lowercased, so "DE-ch" matches "de"; when several entries share the
            // subtag, the first the dictionary enumerates wins.
            if (Primary(code) == Primary(language)) return text;
        }
        if (Summary.TryGetValue("en", out var english)) return english;
        // Ordering by text rather than by tag keeps the fallback the same whatever order the
        // dictionary holds.
        return Summary.OrderBy(p => p.Value, StringComparer.Ordinal).First().Value;
    }

    /// <summary>
    /// "de-CH" gives "de"; a tag without a hyphen is its own primary subtag.
    /// </summary>
    internal static string Primary(string code) => code.Split('-')[0].ToLowerInvariant();

    /// <summary>Whether the announced version is newer than `installed`; with nothing
    /// installed, any announced version is. Versions compare number by number.</summary>
    public bool IsNewerThan(string? installed) =>
        Version is { } announced && (installed is null || CompareVersions(announced, installed) > 0);

    public static int CompareVersions(string a, string b)
    {
        var x = Numbers(a);
        var y = Numbers(b);
        for (var i = 0; i < Math.Max(x.Count, y.Count); i++)
        {
            // A missing part counts as zero, so "1.2" equals "1.2.0", and "1.10" beats "1.9"
            // because 10 > 9.
            var left = i < x.Count ? x[i] : 0L;
            var right = i < y.Count ? y[i] : 0L;
            if (left != right) return left.CompareTo(right);
        }
        return 0;
    }

    /// <summary>
    /// Only digit runs count: "v2.0-beta3" gives [2, 0, 3], and a run too long for a long becomes
    /// 0.
    /// </summary>
    private static List<long> Numbers(string version) =>
        Regex.Matches(version, @"\d+")
            .Select(m => long.TryParse(m.Value, out var number) ? number : 0L)
            .ToList();

    /// <summary>How many of `items` this pack would cover: an item counts when any of its
    /// keys is among the pack's keys.</summary>
    public int Covers(IEnumerable<IReadOnlyList<string>> items)
    {
        // A pack without keys covers nothing.
        var keys = (Keys ?? []).ToHashSet();
        // Each item counts at most once, however many of its keys match.
        return items.Count(item => item.Any(keys.Contains));
    }

    /// <summary>An absolute http, https or file reference is whatever it is; anything
    /// else is a path under the catalog's own directory.</summary>
    public static Uri Resolve(string path, Uri catalog) =>
        Uri.TryCreate(path, UriKind.Absolute, out var absolute)
            && absolute.Scheme is "http" or "https" or "file"
            ? absolute
            : new Uri(catalog, path);
}
