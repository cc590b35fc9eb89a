using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GarneTo.App.Widgets;
using GarneTo.Core;

namespace GarneTo.App.Dock;

/// <summary>
/// The dock: its workspaces, kept in the store, and its widgets. Every change to a workspace's items
/// goes through <see cref="SetItems"/>, which saves and tells whoever draws the dock.
/// </summary>
internal sealed class DockView
{
    readonly WorkspaceStore _store;
    readonly WorkspaceSet _set;

    public DockView(WorkspaceStore store)
    {
        _store = store;
        _set = store.LoadOrCreate();
    }

    /// <summary>The launcher's tile, drawn here since no artwork ships: a grid of dots on a plate.</summary>
    public static BitmapSource LauncherIcon { get; } = DrawLauncher();

    public IReadOnlyList<Workspace> Spaces => _set.Workspaces;

    /// <summary>The one renderer, so each widget's folder watch and the network meter live on
    /// between redraws.</summary>
    public WidgetRenderer Widgets { get; } = new();

    /// <summary>Raised with the id of the workspace whose items changed.</summary>
    public event Action<Guid>? Changed;

    public DockWidget? Widget(Guid id) => _set.Widgets.Find(w => w.Id == id);

    /// <summary>Replaces a workspace's items, saves the set and raises <see cref="Changed"/>.</summary>
    public void SetItems(Guid id, List<DockItem> items)
    {
        var index = _set.Workspaces.FindIndex(w => w.Id == id);
        if (index < 0) return;
        _set.Workspaces[index] = _set.Workspaces[index] with { Items = items };
        _store.Save(_set);
        Changed?.Invoke(id);
    }

    static BitmapSource DrawLauncher()
    {
        const int size = 96;
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            dc.DrawRoundedRectangle(new LinearGradientBrush(Color.FromRgb(0x5E, 0x5C, 0xE6), Color.FromRgb(0x0A, 0x84, 0xFF), 90),
                null, new Rect(0, 0, size, size), 22, 22);
            for (var row = 0; row < 3; row++)
                for (var column = 0; column < 3; column++)
                    dc.DrawEllipse(Brushes.White, null, new Point(28 + column * 20, 28 + row * 20), 6, 6);
        }
        var icon = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
        icon.Render(visual);
        icon.Freeze();
        return icon;
    }
}
