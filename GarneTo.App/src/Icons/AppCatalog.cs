using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using GarneTo.App.Ui;
using GarneTo.Core;
using static GarneTo.App.Icons.ShellItems;

namespace GarneTo.App.Icons;

/// <summary>An installed app as Start lists it.</summary>
internal sealed record CatalogApp(string Target, string Name, BitmapSource? Icon);

/// <summary>
/// Every app under <c>shell:AppsFolder</c>, Store apps included, with its icon: what the dock looks
/// icons up in first, since asking the shell one target at a time is slow.
/// </summary>
internal static class AppCatalog
{
    [ComImport, Guid("70629033-e363-4a28-a567-0db78006e6d7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IEnumShellItems
    {
        [PreserveSig]
        int Next(uint count, out IShellItem item, out uint fetched);
    }

    static readonly Guid BHID_EnumItems = new("94f60519-2850-4924-aa5a-d15e84868039");

    /// <summary>Null until <see cref="Load"/> has run.</summary>
    public static IReadOnlyList<CatalogApp>? Cached { get; private set; }

    /// <summary>Enumerates the AppsFolder; the start runs it once, in the background.</summary>
    public static void Load()
    {
        try
        {
            if (Parse("shell:AppsFolder") is not { } folder) return;
            var (handler, riid) = (BHID_EnumItems, typeof(IEnumShellItems).GUID);
            var items = (IEnumShellItems)folder.BindToHandler(0, ref handler, ref riid);
            var apps = new List<CatalogApp>();
            while (items.Next(1, out var item, out var fetched) == 0 && fetched == 1)
            {
                var shown = From(item, 96);
                apps.Add(new(DockItem.AppsFolder + item.GetDisplayName(SIGDN_PARENTRELATIVEPARSING), shown.Name, shown.Icon));
            }
            Cached = apps;
        }
        catch (COMException e) { Log.Info("app catalog: " + e.Message); }
    }
}
