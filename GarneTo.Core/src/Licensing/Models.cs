using System;
using System.Linq;

namespace GarneTo.Core.Licensing;

/// <summary>
/// The thing a customer holds: the contents of the receipt file the
/// activation endpoint hands back. Tampering with any field is a signature
/// failure, so editing one in the file is not a way around anything.
/// </summary>
/// <param name="Product">Which product this licences.</param>
/// <param name="UpdatesUntil">How long the purchased updates run for.
/// Receipts are perpetual, so the software keeps working past this date; it
/// only stops being current.</param>
/// <param name="Machine">The machine identifier the receipt is bound to.</param>
/// <param name="Instance">The seat the key was bound to, so the control plane
/// recognises a reinstall without consuming another seat.</param>
/// <param name="IssuedAt">When the activation endpoint issued the receipt;
/// binds the signature to a single issuance.</param>
public sealed record LicenceReceipt(
    string Email,
    string Instance,
    DateTimeOffset IssuedAt,
    string Key,
    string Machine,
    string Product,
    DateTimeOffset UpdatesUntil)
{
    /// <summary>The tail a customer is asked to read back, enough to tell two
    /// keys apart without reprinting one in full.</summary>
    public string KeyHint => Key.Length <= 4 ? Key : "…" + Key[^4..];
}

/// <summary>
/// A receipt as it travels: <see cref="Payload"/> is the exact UTF-8 bytes the
/// endpoint signed, <see cref="Signature"/> is base64 Ed25519 over those bytes.
/// </summary>
public sealed record SignedReceipt(string Payload, string Signature);

/// <summary>
/// A trial anchored to the earliest surviving claim.
/// </summary>
/// <param name="StartedAt">The earliest claim found across every
/// <c>ITrialClaimStore</c>, after clamping a forward-dated one to the present.</param>
public sealed record TrialWindow(DateTimeOffset StartedAt)
{
    /// <summary>Seven days.</summary>
    public const int Length = 7;

    /// <summary>
    /// The earliest of several claims, or null where none survives.
    /// </summary>
    public static DateTimeOffset? Earliest(params DateTimeOffset?[] starts) =>
        starts.Where(s => s.HasValue).Select(s => s!.Value).DefaultIfEmpty().Min() is var m && m != default
            ? m : (DateTimeOffset?)null;

    /// <summary>A claim stamped after the clock that reads it (a wrong or
    /// skewed clock) would never run down, so it is clamped to now: the trial
    /// just restarts.</summary>
    public static DateTimeOffset Sanitized(DateTimeOffset start, DateTimeOffset now) =>
        start > now ? now : start;

    public int DaysLeft(DateTimeOffset now)
    {
        var elapsed = now - StartedAt;
        // A start at or after now, as when the clock moved back since the claim, counts as no time
        // elapsed, so the full seven days remain.
        if (elapsed <= TimeSpan.Zero) return Length;
        // Truncating to whole days counts a partial day as not yet spent, so 2.9 days elapsed
        // gives 7 - 2 = 5 left. Max holds the result at 0 once seven or more days have passed.
        return Math.Max(Length - (int)elapsed.TotalDays, 0);
    }

    /// <summary>
    /// True from exactly seven elapsed days onward, the same point at which Decide turns read-only.
    /// </summary>
    public bool IsOver(DateTimeOffset now) => DaysLeft(now) == 0;
}

/// <summary>What the app may do right now.
/// Receipts are perpetual, so a licensed install keeps creating, editing and
/// packaging projects after its updates lapse; only <see cref="ReadOnly"/>
/// withholds the software itself.</summary>
public sealed record Entitlement(EntitlementKind Kind, int DaysLeft = 0, LicenceReceipt? Receipt = null)
{
    /// <summary>Days left at or below which a running trial warns that it is
    /// ending.</summary>
    public const int WarnWithin = 3;

    /// <summary>
    /// An expiring trial still counts as live; only ReadOnly does not.
    /// </summary>
    public bool IsLive => Kind != EntitlementKind.ReadOnly;

    /// <summary>A licence outranks a still-running trial; a lapsed trial is
    /// read-only, never free.</summary>
    public static Entitlement Decide(LicenceReceipt? receipt, TrialWindow trial, DateTimeOffset now)
    {
        // A receipt is checked before the trial and leaves DaysLeft at 0, which here does not mean
        // anything has run out.
        if (receipt is not null) return new(EntitlementKind.Full, Receipt: receipt);

        // With WarnWithin at 3, 4 to 7 days left run fully, 1 to 3 warn, and 0 is read-only.
        var left = trial.DaysLeft(now);
        return left > WarnWithin ? new(EntitlementKind.Full, left)
             : left > 0          ? new(EntitlementKind.Expiring, left)
             :                     new(EntitlementKind.ReadOnly);
    }
}
