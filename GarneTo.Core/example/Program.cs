using GarneTo.Core;
using GarneTo.Core.Icons;

// Loads (or creates) a workspaces file, optionally pins an app into the active workspace, and
// prints every workspace with the icon keys of its apps.
if (args.Length is < 1 or > 2)
{
    Console.Error.WriteLine("usage: dotnet run --project GarneTo.Core/example -- <workspaces file> [target]");
    return 2;
}

// The store saves beside its file, so a bare file name needs its folder made explicit.
var store = new WorkspaceStore(Path.GetFullPath(args[0]));
var set = store.LoadOrCreate();
if (args.Length == 2)
{
    if (set.Active.Pin(DockItem.App(args[1])))
    {
        store.Save(set);
        Console.WriteLine($"Pinned {args[1]} in {set.Active.Name}.");
    }
    else Console.WriteLine($"{args[1]} is pinned in {set.Active.Name} already.");
}

foreach (var space in set.Workspaces)
{
    Console.WriteLine(space.Name);
    foreach (var item in space.Items)
    {
        Console.WriteLine($"  {item.Kind,-9} {item.Target}{(item.Title is { } title ? $"  ({title})" : "")}");
        if (item.Kind == DockItemKind.App)
            Console.WriteLine($"            keys: {string.Join(", ", AppIdentity.Keys(item.Target, item.Title))}");
    }
}
return 0;
