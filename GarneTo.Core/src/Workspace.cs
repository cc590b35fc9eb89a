namespace GarneTo.Core;

/// <summary>
/// A named, colored group of dock items — the file‑organizer concept: five projects, five
/// workspaces, and the bar shows one of them at a time. One workspace is active; its items
/// *replace* the flattened union on the bar (ContentView picks <c>ActiveWorkspace</c>'s items).
/// A file or folder item can live here without ever having been launched — it resolves on first
/// click and binds from then on.
/// </summary>
public sealed record Workspace(Guid Id, string Name, string ColorHex, List<DockItem> Items)
{
    /// <summary>
    /// Stacked groups (<see cref="DockStack"/>) held as id lists — the widget side. A group's live
    /// window set is the member widgets' own bindings; a member that isn't on the bar, or is
    /// running unbound, resolves at render time (see <see cref="ContentView.StackGroups"/>). Groups
    /// are free-floating, so nothing about a widget's size, color, or place in the bar changed.
    /// </summary>
    public List<List<Guid>> Stacks { get; init; } = [];

    /// <summary>The group holding this widget, if any — null for a standalone widget.</summary>
    public List<Guid>? StackOf(Guid widget) => Stacks.FirstOrDefault(s => s.Contains(widget));

    /// <summary>Add <paramref name="widget"/> to <paramref name="other"/>'s group (joining it), or
    /// to a group of their own if <paramref name="other"/> isn't already in one. The widget leaves
    /// its own group first; a group left with fewer than two members dissolves. A widget holds at
    /// most one group (tabs don't nest).</summary>
    public void StackWith(Guid widget, Guid other)
    {
        // Look up other's group before the widget leaves its own. If both already share a group,
        // the widget is removed and re-added at the end of that same list, so it moves to the last
        // tab.
        var group = StackOf(other);
        StackOf(widget)?.Remove(widget);
        if (group is null)
        {
            // other goes in first, so it leads the new group and the widget follows it.
            group = [other];
            Stacks.Add(group);
        }
        group.Add(widget);
        // This sweeps every group, not just the target, so the widget's old group is dissolved
        // here if it dropped to one member.
        Stacks.RemoveAll(s => s.Count < 2);
    }

    /// <summary>Pull <paramref name="widget"/> out of its group (if it has one) and dissolve that
    /// group were it drops below two members.</summary>
    public void Unstack(Guid widget)
    {
        // With no group the removal is skipped, but the sweep still runs.
        StackOf(widget)?.Remove(widget);
        Stacks.RemoveAll(s => s.Count < 2);
    }

    /// <summary>Dissolve whole group <paramref name="widget"/> belongs to into standalone widgets
    /// (its members stay on the bar). No group → nothing to do.</summary>
    public void Ungroup(Guid widget) => Stacks.RemoveAll(s => s.Contains(widget));

    public static Workspace Create(string name, string colorHex, IEnumerable<DockItem> items)
        => new(Guid.NewGuid(), name, colorHex, items.ToList());

    /// <summary>
    /// Only App items count. A File or Url item with the same target doesn't block pinning the app.
    /// </summary>
    public bool Pins(string target) =>
        Items.Any(i => i.Kind == DockItemKind.App && SameTarget(i.Target, target));

    /// <summary>Pin an <b>app</b> (the only kind the pin row takes). No-op (false) when the same
    /// target app is already pinned, so re-adopting a running app can't double-list it.</summary>
    public bool Pin(DockItem item)
    {
        if (Pins(item.Target)) return false;
        // Insert BEFORE the first folder so stray pins never land behind the folders (the
        // user's "side in the middle / next to folders" complaint) — same end-of-apps rule the
        // per-edit live pin uses.
        var f = Items.FindIndex(i => i.Kind == DockItemKind.Folder);
        // Example: with [App, App, Folder, Url], f is 2, so the new app lands at index 2, ahead of
        // the folder.
        Items.Insert(f < 0 ? Items.Count : f, item);   // no folders → plain append
        return true;
    }

    /// <summary>Remove every non-separator item pointing at <paramref name="target"/>; true when
    /// something was removed.</summary>
    public bool Unpin(string target) =>
        Items.RemoveAll(i => i.Kind != DockItemKind.Separator && SameTarget(i.Target, target)) > 0;

    // Targets compare trimmed and case-insensitively.
    private static bool SameTarget(string a, string b) =>
        string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
}
