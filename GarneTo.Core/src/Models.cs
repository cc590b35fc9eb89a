namespace GarneTo.Core;

public sealed record DockItem(
    DockItemKind Kind,
    string Target,
    string? Title = null)
{
    /// <summary>
    /// Records are immutable and compare by value, so one shared instance serves everywhere.
    /// </summary>
    public static readonly DockItem Separator = new(DockItemKind.Separator, "");

    /// <summary>
    /// Launcher items share the App kind, so only this target tells them apart from apps.
    /// </summary>
    public const string LauncherTarget = "|launcher";

    public const string AppsFolder = "shell:AppsFolder\\";

    public static DockItem App(string target, string? title = null) =>
        new(DockItemKind.App, target, title);

    public static DockItem Folder(string target, string? title = null) =>
        new(DockItemKind.Folder, target, title);

    /// <summary>
    /// Spacer size is carried in Target as "small" or "large".
    /// </summary>
    public static DockItem Spacer(bool small) =>
        new(DockItemKind.Spacer, small ? "small" : "large");

    /// <summary>
    /// A widget on the dock — <c>Target</c> holds the widget's
    /// id string.
    /// </summary>
    public static DockItem Widget(Guid id) =>
        new(DockItemKind.Widget, id.ToString());

    /// <summary>
    /// The launcher's stand-in on the dock, an app item whose target is
    /// <see cref="LauncherTarget"/>.
    /// </summary>
    public static DockItem Launcher => new(DockItemKind.App, LauncherTarget);
}
