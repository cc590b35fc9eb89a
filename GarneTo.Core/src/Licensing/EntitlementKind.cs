namespace GarneTo.Core.Licensing;

/// <summary>How much is on offer — and, once a key is activated, how much was actually
/// signed (see <see cref="Entitlement.Kind"/>). A key is full, time-limited, or read-only
/// — and read-only is two cases, because a Stage expiry and a Core revocation are
/// different to say, not different answers.</summary>
public enum EntitlementKind
{
    /// <summary>
    /// Full is member zero, so a default value reads as Full. ReadOnly covers both a Core key and a
    /// lapsed Stage key, so telling the two apart needs more than this value.
    /// </summary>
    Full,

    /// <summary>Full now, read-only once it lapses — a Stage key, which the web's Stage
    /// page <c>clawback</c>s.</summary>
    Expiring,

    /// <summary>Read-only from the start — a Core key, which never had more. Also what a
    /// lapsed Stage key comes back as.</summary>
    ReadOnly,
}
