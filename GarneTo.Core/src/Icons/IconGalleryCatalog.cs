using System.Text.Json;

namespace GarneTo.Core.Icons;

/// <summary>A remote catalog of icon packs.
/// <c>items</c> are the browsable packs and nothing else: descriptors that fail
/// validation are dropped.</summary>
public sealed record IconGalleryCatalog(IReadOnlyList<IconGalleryItem> Items)
{
    /// <summary>Gallery IDs cannot reproduce this reserved key; the installed My Icons
    /// state remains distinct from any same-named third-party pack.</summary>
    public const string MyIconsId = "my-icons";

    /// <summary>Serializer options for the catalog's wire format: camel-case names,
    /// matched case-insensitively.</summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    /// <summary>Parses a catalog: a descriptor with an unsafe ID or without a name or a
    /// source is skipped, while the rest of the catalog survives. A document that is not
    /// valid catalog JSON, or has no items, yields null.</summary>
    public static IconGalleryCatalog? Parse(string json)
    {
        try
        {
            // A literal JSON null deserializes to null, and a missing items property leaves Items
            // null; both count as no catalog, but an empty items array does not.
            var catalog = JsonSerializer.Deserialize<IconGalleryCatalog>(json, Json);
            if (catalog?.Items == null) return null;
            // Null array entries are filtered out too, so consumers never receive a null item.
            return catalog with
            {
                Items = catalog.Items
                    .Where(i => i != null && i.Name != null && i.Source != null && IsSafe(i.Id))
                    .ToList(),
            };
        }
        catch (JsonException)
        {
            // Only malformed or mistyped JSON is absorbed here; any other exception reaches the
            // caller.
            return null;
        }
    }

    /// <summary>An ID is a non-empty ASCII slug that might double as a filesystem name or a
    /// URL segment. A dot-first ID is refused, which also rules out dot segments, and so is
    /// the My Icons key in any casing.</summary>
    public static bool IsSafe(string? id) =>
        id is { Length: > 0 } &&
        !id.StartsWith('.') &&
        !string.Equals(id, MyIconsId, StringComparison.OrdinalIgnoreCase) &&
        System.Text.RegularExpressions.Regex.IsMatch(id, "^[A-Za-z0-9._-]+$");
}
