using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GarneTo.App.Native;
using GarneTo.App.Ui;
using GarneTo.App.Widgets;
using GarneTo.Core;

namespace GarneTo.App.Dock;

/// <summary>
/// The floating dock: the active workspace's items on a strip of glass along one edge of the
/// primary screen. It also keeps the workspaces: every change to a workspace's items goes through
/// <see cref="SetItems"/>, which saves them and redraws whatever shows them.
/// </summary>
internal sealed class DockView : Window
{
    readonly App _host;
    readonly WorkspaceStore _store;
    readonly WorkspaceSet _set;
    readonly StackPanel _tiles = new();
    /// <summary>The widgets on the dock now, redrawn every two seconds so their content stays current.</summary>
    readonly List<WidgetPreviewHost> _widgets = [];
    readonly DispatcherTimer _hover = new(), _leave = new() { Interval = TimeSpan.FromMilliseconds(300) };
    readonly DispatcherTimer _refresh = new() { Interval = TimeSpan.FromSeconds(2) };
    /// <summary>The app tile the pointer rests on, whose windows the hover shows.</summary>
    (DockItem Item, FrameworkElement Tile, BitmapSource? Icon)? _hovered;
    PreviewWindow? _preview;
    SettingsWindow? _settings;

    public DockView(App host, WorkspaceStore store)
    {
        _host = host;
        _store = store;
        _set = store.LoadOrCreate();
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        Topmost = true;
        Background = Brushes.Transparent;
        SizeToContent = SizeToContent.WidthAndHeight;
        Title = "GarneTo";
        Content = new Border { Padding = new Thickness(host.Settings.Dock.Metrics().BarPadding), Child = _tiles };
        SizeChanged += (_, _) => Place();
        Changed += _ => Redraw();
        MouseRightButtonUp += (_, _) => Menu();
        _hover.Tick += (_, _) => Preview();
        _leave.Tick += (_, _) =>
        {
            _leave.Stop();
            if (_preview is { IsPointerInside: false }) _preview.Dismiss();
        };
        _refresh.Tick += (_, _) => _widgets.ForEach(w => w.InvalidateVisual());
        _refresh.Start();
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

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        Glass.Dress(this, DockTheme.Current().GlassTint);
        // Drawn once the host is complete, since tile names look widgets up through it.
        Redraw();
    }

    /// <summary>Centred along the preferred edge of the primary screen's work area.</summary>
    void Place()
    {
        var area = SystemParameters.WorkArea;
        var air = _host.Settings.Dock.Metrics().BottomSpace;
        (Left, Top) = _host.Settings.Dock.Position switch
        {
            DockEdge.Top => (area.Left + (area.Width - ActualWidth) / 2, area.Top + air),
            DockEdge.Left => (area.Left + air, area.Top + (area.Height - ActualHeight) / 2),
            DockEdge.Right => (area.Right - ActualWidth - air, area.Top + (area.Height - ActualHeight) / 2),
            _ => (area.Left + (area.Width - ActualWidth) / 2, area.Bottom - ActualHeight - air),
        };
    }

    /// <summary>The active workspace's tiles, as the settings preview draws them, with a separator
    /// before the first folder.</summary>
    void Redraw()
    {
        var style = _host.Settings.Dock;
        var metrics = style.Metrics();
        var gap = metrics.IconSpacing / 2;
        _tiles.Orientation = style.IsVertical ? Orientation.Vertical : Orientation.Horizontal;
        _tiles.Children.Clear();
        _widgets.Clear();
        // The hovered tile is gone with the others.
        _hovered = null;
        var items = _set.Active.Items;
        var firstFolder = items.FindIndex(i => i.Kind == DockItemKind.Folder);
        for (var i = 0; i < items.Count; i++)
        {
            if (i == firstFolder && i > 0)
            {
                var across = (metrics.SeparatorWidth - 1) / 2;
                _tiles.Children.Add(new Border
                {
                    Width = style.IsVertical ? metrics.IconSize * 0.6 : 1,
                    Height = style.IsVertical ? 1 : metrics.IconSize * 0.6,
                    Margin = style.IsVertical ? new Thickness(0, across, 0, across) : new Thickness(across, 0, across, 0),
                    Background = new SolidColorBrush(DockTheme.Current().Separator),
                });
            }
            if (Tile(items[i], metrics.IconSize) is not { } tile) continue;
            tile.Margin = style.IsVertical ? new Thickness(0, gap, 0, gap) : new Thickness(gap, 0, gap, 0);
            _tiles.Children.Add(tile);
        }
    }

    FrameworkElement? Tile(DockItem item, double size)
    {
        FrameworkElement face;
        BitmapSource? icon = null;
        switch (item.Kind)
        {
            case DockItemKind.Widget:
                if (!Guid.TryParse(item.Target, out var id) || Widget(id) is not { } widget) return null;
                var host = new WidgetPreviewHost(Widgets, widget, size);
                _widgets.Add(host);
                face = host;
                break;
            case DockItemKind.Spacer:
                return new FrameworkElement { Width = item.Target == "small" ? 20 : size, Height = size };
            case DockItemKind.App:
            case DockItemKind.Folder:
                var launcher = item.Target == DockItem.LauncherTarget;
                if (launcher && !_host.Settings.Dock.ShowsLauncher) return null;
                icon = SettingsWindow.ItemIcon(item.Target) ?? (launcher ? LauncherIcon : null);
                face = icon is not null
                    ? new Image { Source = icon, Width = size, Height = size }
                    : new Border { Width = size, Height = size, CornerRadius = new CornerRadius(size * 0.2), Background = new SolidColorBrush(Color.FromArgb(51, 255, 255, 255)) };
                break;
            default:
                return null;
        }
        // The transparent background takes the pointer, which a widget's own drawing does not.
        var tile = new Border { Child = face, Background = Brushes.Transparent, ToolTip = SettingsWindow.TileName(item) };
        if (item.Kind is DockItemKind.App or DockItemKind.Folder)
        {
            tile.Cursor = Cursors.Hand;
            tile.MouseLeftButtonUp += (_, _) => Open(item);
        }
        tile.MouseEnter += (_, _) =>
        {
            _leave.Stop();
            // A strip shown for another tile goes as soon as the pointer settles elsewhere.
            if (_hovered?.Tile != tile) _preview?.Dismiss();
            _hovered = null;
            if (!_host.Settings.Dock.ShowsPreviews || item.Kind != DockItemKind.App || item.Target == DockItem.LauncherTarget) return;
            _hovered = (item, tile, icon);
            _hover.Interval = TimeSpan.FromSeconds(_host.Settings.Dock.PreviewDelay);
            _hover.Start();
        };
        tile.MouseLeave += (_, _) =>
        {
            _hover.Stop();
            // A moment to reach the strip before it goes.
            _leave.Start();
        };
        return tile;
    }

    /// <summary>Opens the item's target with the shell; the launcher opens Start or the apps list.</summary>
    void Open(DockItem item)
    {
        try
        {
            if (item.Target == DockItem.LauncherTarget && _host.Settings.Dock.LauncherOpensWindowsStart) Win32.OpenStart();
            else if (item.Target == DockItem.LauncherTarget) Process.Start("explorer.exe", ["shell:AppsFolder"])?.Dispose();
            // AppsFolder entries are not files; Explorer knows how to start them.
            else if (item.Target.StartsWith(DockItem.AppsFolder, StringComparison.OrdinalIgnoreCase))
                Process.Start("explorer.exe", [item.Target])?.Dispose();
            else Process.Start(new ProcessStartInfo(item.Target) { UseShellExecute = true })?.Dispose();
        }
        catch (Win32Exception e) { Log.Info($"open {item.Target}: {e.Message}"); }
    }

    /// <summary>The hovered app's windows on the strip, anchored at the tile's centre and the dock's
    /// inner edge, in device pixels.</summary>
    void Preview()
    {
        _hover.Stop();
        if (_hovered is not var (item, tile, icon)) return;
        var style = _host.Settings.Dock;
        var windows = AppWindows.Of(item.Target);
        if (windows.Count <= (style.PreviewsOnlyWithSeveralWindows ? 1 : 0)) return;
        if (_preview is null)
        {
            _preview = new PreviewWindow(DockTheme.Current());
            _preview.PointerLeft += _preview.Dismiss;
        }
        var centre = tile.PointToScreen(new Point(tile.ActualWidth / 2, tile.ActualHeight / 2));
        var edge = style.Position switch
        {
            DockEdge.Top => PointToScreen(new Point(0, ActualHeight)).Y,
            DockEdge.Left => PointToScreen(new Point(ActualWidth, 0)).X,
            DockEdge.Right => PointToScreen(new Point(0, 0)).X,
            _ => PointToScreen(new Point(0, 0)).Y,
        };
        _preview.Present(windows, icon, style.IsVertical ? edge : centre.X, style.IsVertical ? centre.Y : edge, style.Position);
    }

    void Menu()
    {
        var menu = PdMenu.Create();
        PdMenu.Item(menu, Loc.T("Settings…"), "\uE713", OpenSettings);
        PdMenu.Item(menu, Loc.T("Quit"), "\uE8BB", () => Application.Current.Shutdown());
        menu.Placement = PlacementMode.MousePoint;
        menu.IsOpen = true;
    }

    /// <summary>Opens the settings window, or brings the open one forward.</summary>
    void OpenSettings()
    {
        if (_settings is null)
        {
            _settings = new SettingsWindow(_host);
            _settings.Closed += (_, _) => _settings = null;
            _settings.Show();
        }
        _settings.Activate();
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
