using System.Text.Json;
using NSec.Cryptography;

namespace GarneTo.Core.Licensing;

/// <summary>
/// Verifies a signed Garneto licence receipt against an Ed25519 public key.
///
/// The receipt is Ed25519-signed JSON. Verification is one-shot and pure, with no grace window.
/// </summary>
public static class LicenceVerifier
{
    /// <summary>The product identifier baked into Garneto licence receipts.</summary>
    public const string Product = "garneto";

    /// <summary>
    /// Garneto's production signing public key (raw Ed25519, base64).
    /// </summary>
    public const string ProductionPublicKey = "4LoWefHr7dIcEcsUjtjt9QLA6pPKcG+TOQGmIzXRMsc=";

    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    /// <summary>
    /// Returns the decoded receipt when the signature, machine and product all
    /// check out; otherwise null.
    /// </summary>
    public static LicenceReceipt? Verify(SignedReceipt signed, string publicKey, string machine,
        string product = Product)
    {
        // An empty machine is refused up front, so a receipt whose machine field is empty can
        // never match.
        if (string.IsNullOrEmpty(machine))
        {
            return null;
        }

        byte[] payload;
        byte[] signature;
        byte[] spki;
        try
        {
            payload = Convert.FromBase64String(signed.Payload);
            signature = Convert.FromBase64String(signed.Signature);
            spki = Convert.FromBase64String(publicKey);
        }
        catch (FormatException)
        {
            // Malformed base64 in any of the three inputs rejects the receipt instead of throwing.
            return null;
        }

        var algorithm = SignatureAlgorithm.Ed25519;
        // The key must be exactly 32 raw Ed25519 bytes. Any other length fails the import and
        // returns null.
        if (!PublicKey.TryImport(algorithm, spki, KeyBlobFormat.RawPublicKey, out var key) || key is null)
        {
            return null;
        }

        // Verify before deserializing, so JSON from an unsigned or altered payload is never parsed
        // or trusted.
        if (!algorithm.Verify(key, payload, signature))
        {
            return null;
        }

        LicenceReceipt? receipt;
        try
        {
            receipt = JsonSerializer.Deserialize<LicenceReceipt>(payload, Json);
        }
        catch (JsonException)
        {
            return null;
        }

        // The machine and product must match exactly, with ordinal and case-sensitive comparison.
        // A receipt with either field missing deserializes them as null and is rejected.
        if (receipt is null || receipt.Machine != machine || receipt.Product != product)
        {
            return null;
        }

        return receipt;
    }
}
