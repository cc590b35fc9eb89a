namespace GarneTo.App.Ui;

/// <summary>
/// The UI's strings. The English text in the code is the key; no translation table ships, so
/// each comes back as written.
/// </summary>
internal static class Loc
{
    public static string T(string text) => text;
}
