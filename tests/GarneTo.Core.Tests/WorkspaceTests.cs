/*
 * Checks workspaces. WorkspaceSet holds ordered workspaces with an active one, a workspace per
 * display, widgets, and stepping that wraps. Workspace holds pinned items and stacks of item ids.
 * WindowAssignments maps window handles to their owning workspace. WorkspaceStore saves a set as
 * JSON and sets an unreadable file aside under a .broken name.
 */
using System.Text.Json;
using GarneTo.Core;

namespace GarneTo.Core.Tests;

public class WorkspaceTests
{
    [Fact]
    public void Activate_and_Step_switch_workspaces_and_wrap_both_ways()
    {
        // The default set has three workspaces with Work active at index 0. Activate refuses the
        // current index and any index outside 0..2.
        var set = WorkspaceSet.CreateDefault();
        Assert.Equal("Work", set.Active.Name);
        Assert.False(set.Activate(0));
        Assert.False(set.Activate(3));
        Assert.False(set.Activate(-1));

        // Step wraps, so -1 from the first workspace lands on the last; a set with one workspace
        // cannot step.
        Assert.True(set.Step(-1));
        Assert.Equal("Focus", set.Active.Name);
        Assert.True(set.Step(1));
        Assert.Equal(0, set.ActiveIndex);
        Assert.True(set.Activate(1));
        Assert.Equal("Personal", set.Active.Name);

        var single = new WorkspaceSet { Workspaces = [Workspace.Create("Only", "#000000", [])] };
        Assert.False(single.Step(1));
        Assert.Equal("Only", single.Active.Name);
    }

    [Fact]
    public void ShownOn_maps_a_display_to_its_workspace_and_falls_back_to_the_active_one()
    {
        var set = WorkspaceSet.CreateDefault();
        var focus = set.Workspaces[2];
        // Displays maps device names to workspace ids. An id with no matching workspace, an
        // unlisted display and null all fall back to the active workspace.
        set.Displays[@"\\.\DISPLAY2"] = focus.Id;
        set.Displays[@"\\.\DISPLAY3"] = Guid.NewGuid();

        Assert.Same(focus, set.ShownOn(@"\\.\DISPLAY2"));
        Assert.Same(set.Active, set.ShownOn(@"\\.\DISPLAY3"));
        Assert.Same(set.Active, set.ShownOn(@"\\.\DISPLAY1"));
        Assert.Same(set.Active, set.ShownOn(null));
    }

    [Fact]
    public void Pin_puts_an_app_before_the_folders_once()
    {
        var space = WorkspaceSet.CreateDefault().Workspaces[0];
        var firstFolder = space.Items.FindIndex(i => i.Kind == DockItemKind.Folder);

        // Pin inserts at the first folder's index, so apps stay ahead of folders. Targets compare
        // without regard to case or surrounding spaces, and a duplicate is refused.
        Assert.True(space.Pin(DockItem.App(@"C:\Tools\code.exe")));
        Assert.Equal(@"C:\Tools\code.exe", space.Items[firstFolder].Target);
        Assert.False(space.Pin(DockItem.App(@" c:\tools\CODE.exe ")));
        Assert.True(space.Pins(@"C:\TOOLS\code.exe"));

        // Only apps count as pinned; a file with the same target does not block the app.
        var loose = Workspace.Create("Loose", "#000000", [new DockItem(DockItemKind.File, "notes.txt")]);
        // With no folder in the list, the app goes to the end.
        Assert.True(loose.Pin(DockItem.App("notes.txt")));
        Assert.Equal(DockItemKind.App, loose.Items[^1].Kind);

        // Unpin reports whether it removed anything.
        Assert.True(space.Unpin(@"C:\Tools\code.exe"));
        Assert.False(space.Unpin(@"C:\Tools\code.exe"));
    }

    [Fact]
    public void Stacks_join_move_and_dissolve_below_two_members()
    {
        var space = Workspace.Create("W", "#000000", []);
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
        // StackWith joins the first id to the second id's stack, creating the stack with the
        // second id first. Members keep the order in which they joined.
        space.StackWith(b, a);
        space.StackWith(c, a);
        Assert.Equal([a, b, c], space.StackOf(c));

        // Unstack removes one member, and the stack lives on with two.
        space.Unstack(b);
        Assert.Null(space.StackOf(b));
        Assert.Equal([a, c], space.StackOf(a));

        // Leaving a pair for a new group dissolves the pair.
        space.StackWith(c, b);
        Assert.Null(space.StackOf(a));
        // The new stack puts the target b first.
        Assert.Equal([b, c], space.StackOf(c));

        // Ungroup removes the whole stack that holds the given member.
        space.Ungroup(c);
        Assert.Empty(space.Stacks);
    }

    [Fact]
    public void WindowAssignments_keep_owners_and_forget_only_windows_that_are_gone()
    {
        Guid work = Guid.NewGuid(), play = Guid.NewGuid();
        var assignments = new WindowAssignments();
        // Update gives the listed windows that have no owner the given workspace and keeps
        // existing owners, while Move reassigns one window.
        assignments.Update([1, 2], work);
        assignments.Move(2, play);
        assignments.Update([1, 2, 3], play);
        Assert.Equal(work, assignments.OwnerOf(1));
        Assert.True(assignments.BelongsTo(3, play));

        // 2 left the list but still exists (minimised elsewhere, say); 3 is really gone.
        assignments.Update([1], work, w => w == 2);
        Assert.Equal(play, assignments.OwnerOf(2));
        Assert.Null(assignments.OwnerOf(3));
        Assert.False(assignments.BelongsTo(3, play));

        // Restore keeps the owners already known, so 1 stays with work, and adds only new windows
        // such as 4. The overload with a function picks the owner for each new window.
        assignments.Restore(new Dictionary<long, Guid> { [1] = play, [4] = play });
        Assert.Equal(work, assignments.OwnerOf(1));
        assignments.Update([1, 2, 4, 5], w => w == 5 ? play : work);
        Assert.Equal(play, assignments.Snapshot()[5]);
        Assert.Equal(play, assignments.OwnerOf(4));
    }

    [Fact]
    public void Store_saves_and_loads_the_same_set_and_keeps_a_broken_file_aside()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var path = Path.Combine(dir, "sub", "workspaces.json");
        var store = new WorkspaceStore(path);

        // LoadOrCreate writes a default file at once, creating the missing subfolder.
        var set = store.LoadOrCreate();
        Assert.True(File.Exists(path));
        set.Activate(2);
        set.Workspaces[2].Pin(DockItem.App("shell:AppsFolder\\Spotify"));
        set.Widgets.Add(DockWidget.Create(WidgetKind.Water, "Water"));
        set.Displays["DISPLAY1"] = set.Workspaces[1].Id;
        store.Save(set);

        var loaded = new WorkspaceStore(path).LoadOrCreate();
        // The round trip is checked by serialising both sets, and the saved text contains the
        // quoted word "app".
        Assert.Equal(JsonSerializer.Serialize(set), JsonSerializer.Serialize(loaded));
        Assert.Equal("Focus", loaded.Active.Name);
        Assert.Contains("\"app\"", File.ReadAllText(path));

        // An unreadable file is copied to .broken and replaced by a fresh default that is saved,
        // so the next load returns the same active id.
        File.WriteAllText(path, "{ not json");
        var fresh = store.LoadOrCreate();
        Assert.Equal("{ not json", File.ReadAllText(path + ".broken"));
        Assert.Equal("Work", fresh.Active.Name);
        Assert.Equal(fresh.ActiveId, store.LoadOrCreate().ActiveId);
        Directory.Delete(dir, true);
    }
}
