namespace GarneTo.Core;

/// <summary>
/// How busy the machine has to be before the pet gets up and moves about.
///
/// Idle is where a still pet is right, so only a clear rise in load moves it.
/// The slack around each threshold holds the walk a little way below where it
/// comes down, so the pet does not change its mind every time the load breathes.
/// </summary>
public sealed class PetPace
{
    /// <summary>
    /// Estimated: seconds for a change in the machine's load to become most of
    /// what the pet reads. Long enough that a burst reads as a flurry and not
    /// as the machine being busy all day.
    /// </summary>
    public const double Memory = 6;

    /// <summary>
    /// Seconds of calm before a sitting pet falls asleep.
    /// </summary>
    public const double SleepsAfter = 45;

    /// <summary>
    /// Load thresholds on the 0..1 scale, each with Slack either side: walking starts at 0.13 and
    /// stops below 0.07, running starts at 0.48 and drops to walking below 0.42.
    /// </summary>
    public const double WalkAt = 0.1;
    public const double RunAt = 0.45;
    const double Slack = 0.03;

    /// <summary>How busy the machine was just now, 0 (none) to 1 (flat out).</summary>
    public double Load { get; private set; }

    public PetGait Gait { get; private set; }

    /// <summary>
    /// How long the machine has been still. Counted out of <see cref="Load"/>, which has already been taken down
    /// the slow way — so this is not a count of misread readings, but of the time the machine has
    /// genuinely gone without.
    /// </summary>
    public double CalmFor { get; private set; }

    /// <summary>
    /// Asleep rather than merely sitting. Only after the machine has had a real
    /// stretch of little to do: sitting is the state a pet falls back to at every
    /// pause, including the couple of seconds between laps of a walk, so judging
    /// this by the gait would have it napping in the middle of one.
    /// </summary>
    public bool IsAsleep => Gait == PetGait.Sitting && CalmFor >= SleepsAfter;

    /// <summary>
    /// Folds a reading covering <paramref name="seconds"/> into the pet.
    /// </summary>
    public void Feed(double reading, double seconds)
    {
        // An exponential average whose weight is the elapsed share of Memory, capped at 1: a
        // 1-second reading moves Load a sixth of the way, a gap of 6 seconds or more replaces it
        // outright.
        var step = Math.Clamp(seconds / Memory, 0, 1);
        // Readings outside 0..1 are clamped first, so Load stays within 0..1.
        Load += (Math.Clamp(reading, 0, 1) - Load) * step;
        // Arm order matters: a sitting pet can jump straight to running, and a running pet checks
        // the walk floor before the run floor, so a steep fall goes straight to sitting.
        Gait = Gait switch
        {
            PetGait.Sitting when Load >= WalkAt + Slack => Load >= RunAt + Slack ? PetGait.Running : PetGait.Walking,
            PetGait.Walking when Load >= RunAt + Slack => PetGait.Running,
            PetGait.Walking when Load < WalkAt - Slack => PetGait.Sitting,
            PetGait.Running when Load < WalkAt - Slack => PetGait.Sitting,
            PetGait.Running when Load < RunAt - Slack => PetGait.Walking,
            _ => Gait,
        };
        // Any step that ends off Sitting resets the calm count, so sleep needs 45 unbroken seconds
        // of sitting.
        CalmFor = Gait == PetGait.Sitting ? CalmFor + seconds : 0;
    }
}
