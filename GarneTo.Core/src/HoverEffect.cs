namespace GarneTo.Core;

/// <summary>How an icon reacts to the pointer. The names double as the editor's
/// <c>%ENUM[...]</c> tokens.</summary>
public enum HoverEffect
{
    /// <summary>
    /// Renaming a member changes the token the editor writes back.
    /// </summary>
    None,
    Scale,
    Magnify,
}
