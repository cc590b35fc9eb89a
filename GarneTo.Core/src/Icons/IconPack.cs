using System.Text;

namespace GarneTo.Core.Icons;

/// <summary>
/// The naming rule an icon pack is stored and searched by, shared by the concept map, the
/// identities it is looked up with and the file names of the user's own icons.
/// </summary>
public static class IconPack
{
    /// <summary>
    /// The key a name is stored and looked up under: lower-cased, each run of characters that are
    /// neither letters nor digits made one <c>-</c>, none left at either end. "File Explorer"
    /// gives "file-explorer"; a name with no letter or digit gives "", which callers drop.
    /// Paths and shell URIs key the same way, so the result is always a safe file name.
    /// </summary>
    public static string Key(string name)
    {
        var key = new StringBuilder(name.Length);
        foreach (var c in name.ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(c)) key.Append(c);
            // A run of separators collapses into the one dash its first character wrote.
            else if (key.Length > 0 && key[^1] != '-') key.Append('-');
        }
        // Only a trailing dash can be left, since none is written before the first letter.
        return key.ToString().TrimEnd('-');
    }
}
