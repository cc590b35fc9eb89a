using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarneTo.Core;

/// <summary>
/// The whole saved state: an ordered list of workspaces, which one is showing and which display each
/// one is on, plus the dock's widgets, which are kept for the whole set rather than per workspace.
/// </summary>
public sealed class WorkspaceSet
{
    /// <summary>
    /// Written into the saved file alongside the state.
    /// </summary>
    public int Version { get; set; } = 1;
    public List<Workspace> Workspaces { get; set; } = new();
    public List<DockWidget> Widgets { get; set; } = new();
    /// <summary>
    /// May point at a workspace that no longer exists; Active then falls back to the first one.
    /// </summary>
    public Guid ActiveId { get; set; }

    /// <summary>Which workspace is showing on which display, by the display's device name.</summary>
    public Dictionary<string, Guid> Displays { get; set; } = new();

    /// <summary>The workspace shown on a display — the active one when the display has none mapped.</summary>
    public Workspace ShownOn(string? monitor) =>
        monitor is not null && Displays.TryGetValue(monitor, out var id)
            && Workspaces.FirstOrDefault(w => w.Id == id) is { } workspace ? workspace : Active;

    /// <summary>
    /// Derived from ActiveId, so it is left out of the JSON.
    /// </summary>
    [JsonIgnore]
    public Workspace Active => Workspaces.FirstOrDefault(w => w.Id == ActiveId) ?? Workspaces[0];

    /// <summary>
    /// Active always comes from the list, so the index is found; the Max guards the -1 case.
    /// Throws, like Active, when the list is empty.
    /// </summary>
    [JsonIgnore]
    public int ActiveIndex => Math.Max(0, Workspaces.FindIndex(w => w.Id == Active.Id));

    /// <summary>Returns false when the index is out of range or the workspace is already active,
    /// so the caller can skip the switch.</summary>
    public bool Activate(int index)
    {
        // Out-of-range indices are rejected here, so callers may pass any int.
        if (index < 0 || index >= Workspaces.Count || Workspaces[index].Id == Active.Id) return false;
        ActiveId = Workspaces[index].Id;
        return true;
    }

    /// <summary>
    /// Wraps in both directions: with 3 workspaces at index 0, delta -1 gives ((0-1)%3+3)%3 = 2. A
    /// single workspace never switches.
    /// </summary>
    public bool Step(int delta) => Workspaces.Count >= 2 && Activate(((ActiveIndex + delta) % Workspaces.Count + Workspaces.Count) % Workspaces.Count);

    /// <summary>
    /// The same instances are shared by several default workspaces.
    /// </summary>
    static readonly DockItem Downloads = DockItem.Folder("shell:Downloads", "Downloads");
    static readonly DockItem RecycleBin = DockItem.Folder("shell:RecycleBinFolder", "Recycle Bin");

    public static WorkspaceSet CreateDefault()
    {
        var work = Workspace.Create("Work", "#0A84FF",
        [
            DockItem.App(@"C:\Windows\explorer.exe", "File Explorer"),
            DockItem.App("shell:AppsFolder\\MSEdge"),
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsTerminal_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsNotepad_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsCalculator_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\windows.immersivecontrolpanel_cw5n1h2txyewy!microsoft.windows.immersivecontrolpanel"),
            Downloads, RecycleBin,
        ]);
        var personal = Workspace.Create("Personal", "#FF9F0A",
        [
            DockItem.App("shell:AppsFolder\\MSEdge"),
            DockItem.App("shell:AppsFolder\\Microsoft.Windows.Photos_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.Paint_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsStore_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.ZuneMusic_8wekyb3d8bbwe!Microsoft.ZuneMusic"),
            Downloads, RecycleBin,
        ]);
        var focus = Workspace.Create("Focus", "#30D158",
        [
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsNotepad_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.WindowsTerminal_8wekyb3d8bbwe!App"),
            DockItem.App("shell:AppsFolder\\Microsoft.Todos_8wekyb3d8bbwe!App"),
            RecycleBin,
        ]);
        // Work starts active; Displays starts empty, so every display shows Work until one is
        // mapped.
        return new WorkspaceSet { ActiveId = work.Id, Workspaces = [work, personal, focus] };
    }
}

/// <summary>Which workspace each open dock window is currently showing, by opaque window id.</summary>
/// <remarks>
/// New windows are assigned the active workspace until a switch reassigns them.
/// </remarks>
public sealed class WindowAssignments
{
    /// <summary>
    /// Window id to the workspace it shows; windows absent from here have no owner yet.
    /// </summary>
    readonly Dictionary<long, Guid> _owner = new();

    /// <summary>Drops windows that no longer exist and gives new ones the active workspace.</summary>
    /// <param name="stillExists">
    /// An open window that left <paramref name="openWindows"/> is only forgotten once this says it is
    /// really gone.
    /// </param>
    public void Update(IEnumerable<long> openWindows, Guid active, Func<long, bool>? stillExists = null) => Update(openWindows, _ => active, stillExists);

    /// <summary>
    /// Like <see cref="Update(IEnumerable{long},Guid,Func{long,bool}?)"/>, but a window seen for the first time
    /// gets the owner <paramref name="ownerOfNew"/> gives it rather than the active workspace.
    /// </summary>
    public void Update(IEnumerable<long> openWindows, Func<long, Guid> ownerOfNew, Func<long, bool>? stillExists = null)
    {
        // Materialised once so the lookups below are cheap and the sequence is enumerated only
        // once.
        var open = openWindows.ToHashSet();
        // The keys are copied with ToList before removal, since a dictionary can't be changed
        // while it is enumerated. A null or false answer from stillExists both count as gone.
        foreach (var window in _owner.Keys.Where(w => !open.Contains(w) && stillExists?.Invoke(w) != true).ToList()) _owner.Remove(window);
        // Only windows without an owner are given one; existing assignments are never overwritten
        // here.
        foreach (var window in open.Where(w => !_owner.ContainsKey(w))) _owner[window] = ownerOfNew(window);
    }

    /// <summary>The workspace this window is showing, or none before it first reports in.</summary>
    public Guid? OwnerOf(long window) => _owner.TryGetValue(window, out var ws) ? ws : null;

    /// <summary>
    /// A window with no owner belongs to no workspace, because a null owner never equals a Guid.
    /// </summary>
    public bool BelongsTo(long window, Guid workspace) => OwnerOf(window) == workspace;

    /// <summary>Assigns the window to the given workspace.</summary>
    public void Move(long window, Guid workspace) => _owner[window] = workspace;

    /// <summary>A copy of every assignment, keyed by window id.</summary>
    public Dictionary<long, Guid> Snapshot() => new(_owner);

    /// <summary>Adds what was saved for windows that have no assignment yet; an existing assignment
    /// is kept.</summary>
    public void Restore(IReadOnlyDictionary<long, Guid> saved)
    {
        // TryAdd keeps live assignments ahead of saved ones, so a restore after Update changes
        // nothing already known.
        foreach (var (window, workspace) in saved) _owner.TryAdd(window, workspace);
    }
}
