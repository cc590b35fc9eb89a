namespace GarneTo.Core;

/// <summary>What hangs from the dock's rail along the seam.</summary>
public enum EdgeCoverKind
{
    /// <summary>
    /// Snow is member zero, so a default cover reads as Snow.
    /// </summary>
    Snow,
    Cobwebs,
    Slime,
    Leaves,
    Santa,
    Halo,
}
