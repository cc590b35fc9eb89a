/*
 * Checks licensing. DeviceId picks a machine id from SMBIOS, the machine GUID or a fallback.
 * LicenceVerifier checks an Ed25519-signed receipt against a public key, the product and that id.
 * TrialWindow and Entitlement.Decide turn a trial start and an optional receipt into what the app
 * may do. Receipts are signed with a key pair created fresh for each test run.
 */
using System.Text;
using System.Text.Json;
using GarneTo.Core.Licensing;
using NSec.Cryptography;

namespace GarneTo.Core.Tests;

public class LicensingTests
{
    const string Uuid = "4C4C4544-0042-3510-8051-B4C04F303032";

    [Fact]
    public void Choose_prefers_smbios_then_machine_guid_then_the_fallback()
    {
        // A braced, lower-case, space-padded SMBIOS UUID is normalised to bare upper case behind
        // the "win:" prefix, and it wins over the second argument.
        Assert.Equal("win:" + Uuid, DeviceId.Choose("{" + Uuid.ToLowerInvariant() + "} ", "x", () => null));
        // When Choose rejects the SMBIOS value, it falls through to the machine GUID. If that
        // cannot be parsed either, it uses the callback.
        Assert.Equal("win:" + Uuid, DeviceId.Choose("03000200-0400-0500-0006-000700080009", Uuid, () => null));
        Assert.Equal("win:" + Uuid, DeviceId.Choose("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", "not a uuid", () => Uuid));
        // With nothing usable, each call makes a random GUID, so two calls differ.
        var random = DeviceId.Choose(null, "00000000-0000-0000-0000-000000000000", () => null);
        Assert.True(Guid.TryParse(random[DeviceId.Prefix.Length..], out _));
        Assert.NotEqual(random, DeviceId.Choose(null, null, () => null));
    }

    /// <summary>
    /// Wraps the structures in a raw SMBIOS blob: one byte, then the major and minor version,
    /// another byte, then the body length as a uint in platform byte order (little-endian on usual
    /// hardware), then the structures themselves.
    /// </summary>
    static byte[] Smbios(byte major, byte minor, params byte[][] structures)
    {
        var body = structures.SelectMany(s => s).ToArray();
        return [0, major, minor, 0, .. BitConverter.GetBytes((uint)body.Length), .. body];
    }

    // A BIOS structure with a string, then the System Information structure holding the UUID.
    static readonly byte[] Bios = [0, 4, 0, 0, (byte)'v', 0, 0];
    static readonly byte[] System =
    [
        1, 27, 1, 0, 1, 2, 3, 4,
        0x44, 0x45, 0x4C, 0x4C, 0x42, 0x00, 0x10, 0x35, 0x80, 0x51, 0xB4, 0xC0, 0x4F, 0x30, 0x30, 0x32,
        5, 6, 7, 0, 0,
    ];

    [Fact]
    public void FromRawSmbios_reads_the_uuid_in_the_byte_order_of_the_version()
    {
        // Versions 2.6 and 3.0 read the leading UUID fields in the order that yields Uuid, while
        // 2.4 keeps the stored byte order. A preceding BIOS structure and its string are skipped.
        Assert.Equal(Uuid, DeviceId.FromRawSmbios(Smbios(2, 6, Bios, System)));
        Assert.Equal(Uuid, DeviceId.FromRawSmbios(Smbios(3, 0, System)));
        Assert.Equal("44454C4C-4200-1035-8051-B4C04F303032", DeviceId.FromRawSmbios(Smbios(2, 4, Bios, System)));
        // Each of these gives null: an end-of-table structure before System Information, a table
        // without that structure, a cut-off table, and a header too short to hold the length.
        Assert.Null(DeviceId.FromRawSmbios(Smbios(3, 0, Bios, [127, 4, 0, 0, 0, 0], System)));
        Assert.Null(DeviceId.FromRawSmbios(Smbios(3, 0, [0, 2, 0, 0])));
        Assert.Null(DeviceId.FromRawSmbios(Smbios(3, 0, System)[..20]));
        Assert.Null(DeviceId.FromRawSmbios([0, 3]));
    }

    static readonly Key Signer = Key.Create(SignatureAlgorithm.Ed25519);
    static readonly string PublicKey = Convert.ToBase64String(Signer.PublicKey.Export(KeyBlobFormat.RawPublicKey));

    /// <summary>
    /// Serialises the receipt with the web JSON defaults and signs those exact bytes. The payload
    /// and the signature both travel base64-encoded.
    /// </summary>
    static SignedReceipt Sign(string machine, string product = LicenceVerifier.Product)
    {
        var receipt = new LicenceReceipt("a@b.c", "seat-1", DateTimeOffset.UnixEpoch, "KEY-1234-ABCD", machine, product,
            DateTimeOffset.UnixEpoch.AddYears(1));
        var payload = JsonSerializer.SerializeToUtf8Bytes(receipt, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        return new SignedReceipt(Convert.ToBase64String(payload),
            Convert.ToBase64String(SignatureAlgorithm.Ed25519.Sign(Signer, payload)));
    }

    [Fact]
    public void Verify_accepts_only_a_receipt_signed_for_this_machine_and_product()
    {
        var signed = Sign("win:" + Uuid);
        var receipt = LicenceVerifier.Verify(signed, PublicKey, "win:" + Uuid);
        // The key hint keeps the last four characters behind an ellipsis.
        Assert.Equal(("seat-1", "…ABCD"), (receipt!.Instance, receipt.KeyHint));

        // Each change alone voids the receipt: another machine id, an empty one, another product,
        // a payload edited after signing, another key, a 31-byte public key (Ed25519 keys are 32
        // bytes) and a signature that is not base64.
        Assert.Null(LicenceVerifier.Verify(signed, PublicKey, "win:other"));
        Assert.Null(LicenceVerifier.Verify(signed, PublicKey, ""));
        Assert.Null(LicenceVerifier.Verify(Sign("win:" + Uuid, "other"), PublicKey, "win:" + Uuid));
        var forged = Encoding.UTF8.GetString(Convert.FromBase64String(signed.Payload)).Replace("seat-1", "seat-2");
        Assert.Null(LicenceVerifier.Verify(signed with { Payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(forged)) }, PublicKey, "win:" + Uuid));
        Assert.Null(LicenceVerifier.Verify(signed, LicenceVerifier.ProductionPublicKey, "win:" + Uuid));
        Assert.Null(LicenceVerifier.Verify(signed, Convert.ToBase64String(new byte[31]), "win:" + Uuid));
        Assert.Null(LicenceVerifier.Verify(signed with { Signature = "%%" }, PublicKey, "win:" + Uuid));
    }

    [Fact]
    public void Trial_counts_whole_days_from_the_earliest_claim_and_never_from_the_future()
    {
        // The window is seven days. DaysLeft rounds elapsed time down to whole days, and a clock
        // before the start still reports all seven.
        var start = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);
        var trial = new TrialWindow(start);
        Assert.Equal(7, trial.DaysLeft(start.AddDays(-1)));
        Assert.Equal(5, trial.DaysLeft(start.AddDays(2.9)));
        Assert.False(trial.IsOver(start.AddDays(6.9)));
        Assert.True(trial.IsOver(start.AddDays(7)));
        // Earliest skips nulls and gives null only when every claim is null. Sanitized pulls a
        // start that lies after its second argument back to that argument.
        Assert.Equal(start, TrialWindow.Earliest(null, start.AddDays(1), start));
        Assert.Null(TrialWindow.Earliest(null, null));
        Assert.Equal(start, TrialWindow.Sanitized(start.AddDays(3), start));
    }

    [Fact]
    public void Decide_puts_a_receipt_first_then_runs_warns_and_locks_the_trial()
    {
        var start = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);
        var trial = new TrialWindow(start);
        var receipt = new LicenceReceipt("a@b.c", "s", start, "K", "m", LicenceVerifier.Product, start);
        // A receipt gives Full with zero days however long ago the trial ended, and the receipt
        // rides along in the result.
        Assert.Equal(new Entitlement(EntitlementKind.Full, 0, receipt), Entitlement.Decide(receipt, trial, start.AddDays(30)));
        // Without a receipt, day 3 is Full with four days left, day 4 turns Expiring with three
        // left, and after seven days the app is ReadOnly and not live.
        Assert.Equal(new Entitlement(EntitlementKind.Full, 4), Entitlement.Decide(null, trial, start.AddDays(3)));
        Assert.Equal(new Entitlement(EntitlementKind.Expiring, 3), Entitlement.Decide(null, trial, start.AddDays(4)));
        var locked = Entitlement.Decide(null, trial, start.AddDays(7));
        Assert.Equal(EntitlementKind.ReadOnly, locked.Kind);
        Assert.False(locked.IsLive);
    }
}
