namespace GarneTo.Core.Licensing;

using System.Buffers.Binary;

/// <summary>Canonical `win:&lt;UUID&gt;` of a PC.</summary>
/// <remarks>
/// Prefers the SMBIOS system UUID, then the machine GUID, then a persisted fallback; placeholder
/// UUIDs that firmware ships in place of a real one are skipped.
/// </remarks>
public static class DeviceId
{
    public const string Prefix = "win:";

    /// <summary>
    /// Each candidate must parse as a UUID and not be a placeholder; otherwise the next one is
    /// tried. The final random GUID is not saved here, so it changes per call unless the fallback
    /// returns it next time.
    /// </summary>
    public static string Choose(string? smbiosUuid, string? machineGuid, Func<string?> persistedFallback)
    {
        if (Normalize(smbiosUuid) is { } smbios && !IsPlaceholder(smbios)) return Prefix + smbios;
        if (Normalize(machineGuid) is { } machine && !IsPlaceholder(machine)) return Prefix + machine;
        return Prefix + (Normalize(persistedFallback()) ?? Guid.NewGuid().ToString("D").ToUpperInvariant());
    }

    /// <summary>The UUID with surrounding whitespace and braces removed and upper-cased, or null when
    /// it is not a UUID.</summary>
    public static string? Normalize(string? s)
    {
        // Empty, whitespace or null input means "no UUID".
        if (string.IsNullOrWhiteSpace(s)) return null;
        // Braces are stripped so that "{...}" and the bare form give the same result.
        var t = s.Trim().Trim('{', '}');
        return Guid.TryParseExact(t, "D", out _) ? t.ToUpperInvariant() : null;
    }

    /// <summary>UUIDs made of a single repeated digit, and known firmware placeholder values.</summary>
    public static bool IsPlaceholder(string canonical) =>
        canonical.Replace("-", "").Distinct().Count() == 1 ||
        canonical is "03000200-0400-0500-0006-000700080009"
                  or "00020003-0004-0005-0006-000700080009"
                  or "12345678-1234-5678-90AB-CDDEEFAABBCC";

    /// <summary>Finds the Type 1 (System Information) structure in a raw SMBIOS table and formats its
    /// UUID; the first three fields are read little-endian from SMBIOS 2.6 on, big-endian before.</summary>
    public static string? FromRawSmbios(ReadOnlySpan<byte> raw)
    {
        // The 8-byte header is skipped; under 8 bytes there is no table to read.
        if (raw.Length < 8) return null;   // header: version at 1-2, table length at 4
        var (major, minor) = (raw[1], raw[2]);
        long size = BinaryPrimitives.ReadUInt32LittleEndian(raw[4..]);
        var structs = raw[8..];
        // The declared length can only shrink the slice, never grow it past the data.
        if (size < structs.Length) structs = structs[..(int)size];
        var p = 0;
        // Each structure needs at least a 4-byte header (type, length, handle).
        while (p + 4 <= structs.Length)
        {
            var type = structs[p]; var len = structs[p + 1];
            // A length below the header size or past the end means the table is corrupt, so
            // nothing is returned.
            if (len < 4 || p + len > structs.Length) return null;
            // Type 1 needs 24 bytes to hold the 16-byte UUID at offset 8; the version decides
            // field byte order.
            if (type == 1 && len >= 24) return Format(structs.Slice(p + 8, 16), major > 2 || (major == 2 && minor >= 6));
            if (type == 127) break;   // end of table
            // skip the structure's strings, which end with two zero bytes
            var end = p + len;
            while (end + 1 < structs.Length && (structs[end] != 0 || structs[end + 1] != 0)) end++;
            // Skip the two-zero terminator; a structure with no strings still ends in two zeros.
            p = end + 2;
        }
        return null;
    }

    /// <summary>The first three UUID fields, little-endian or big-endian as asked, then eight raw bytes.</summary>
    static string Format(ReadOnlySpan<byte> b, bool littleEndianFields)
    {
        // Only the first three fields are byte-order dependent; the last eight bytes are printed
        // in table order.
        uint d1 = littleEndianFields ? BinaryPrimitives.ReadUInt32LittleEndian(b) : BinaryPrimitives.ReadUInt32BigEndian(b);
        var d2 = littleEndianFields ? BinaryPrimitives.ReadUInt16LittleEndian(b[4..]) : BinaryPrimitives.ReadUInt16BigEndian(b[4..]);
        var d3 = littleEndianFields ? BinaryPrimitives.ReadUInt16LittleEndian(b[6..]) : BinaryPrimitives.ReadUInt16BigEndian(b[6..]);
        return $"{d1:X8}-{d2:X4}-{d3:X4}-{Convert.ToHexString(b.Slice(8, 2))}-{Convert.ToHexString(b.Slice(10, 6))}";
    }
}
