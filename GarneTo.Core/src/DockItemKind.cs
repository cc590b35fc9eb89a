namespace GarneTo.Core;

/// <summary>What a single slot on the dock holds.</summary>
public enum DockItemKind
{
    /// <summary>
    /// App is member zero, so a default slot reads as App.
    /// </summary>
    App,
    Folder,
    Separator,
    Spacer,
    Widget,
    File,
    Url,
}
