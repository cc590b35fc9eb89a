namespace GarneTo.Core;

/// <summary>What a pet is doing. It's a transcription of its behaviour: fed, it idles
/// between naps and quirks; otherwise it wanders.</summary>
public enum PetAction
{
    /// <summary>
    /// Sleeping is member zero, so a default PetAction reads as Sleeping. Its member names overlap
    /// PetGait's, but the two enums don't share values.
    /// </summary>
    Sleeping,  // a day or two since anyone fed it — it lies down to wait
    Sitting,   // fed and unattended: idle in its nest
    Quirk,     // idle, but showing off: ear flick, tail wave, head tilt
    Walking,
    Running,
    Eating,    // having just been fed — a brief visit to its bowl
}
