using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GarneTo.Core;
using Microsoft.Win32;

namespace GarneTo.App.Ui;

/// <summary>
/// The settings window's frame: its resources, its page and the pickers and drops that edit the
/// dock. Every edit goes through <c>DockView.SetItems</c>, whose change event redraws the page.
/// </summary>
internal sealed partial class SettingsWindow
{
    internal enum Section { Workspaces }

    /// <summary>A tile of the preview: its element, its index in the workspace's items, and whether
    /// it sits among the folders.</summary>
    internal sealed record PreviewTile(Border Element, int Item, bool IsFolder);

    const double PreviewIcon = 44;
    const uint SPI_GETDESKWALLPAPER = 0x0073;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    static extern bool SystemParametersInfo(uint action, uint param, StringBuilder buffer, uint winIni);

    static readonly Dictionary<string, BitmapSource?> IconCache = new(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, string> NameCache = new(StringComparer.OrdinalIgnoreCase);
    static BitmapSource? _wallpaper;

    readonly App _host;
    readonly StackPanel _page = new() { Margin = new Thickness(24) };
    readonly ScrollViewer _scroll;
    /// <summary>The workspaces whose changes already redraw this window.</summary>
    readonly HashSet<Guid> _routed = [];

    public SettingsWindow(App host)
    {
        _host = host;
        Title = Loc.T("GarneTo Settings");
        Width = 760;
        Height = 640;
        Background = new SolidColorBrush(Color.FromRgb(0x1F, 0x1F, 0x23));
        Foreground = new SolidColorBrush(Color.FromRgb(0xF2, 0xF2, 0xF7));
        Resources["Pd.AccentBrush"] = new SolidColorBrush(Color.FromRgb(0x0A, 0x84, 0xFF));
        Resources["Pd.Border"] = new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF));
        Resources["Pd.FieldFocus"] = new SolidColorBrush(Color.FromRgb(0x2C, 0x2C, 0x30));
        Resources["Pd.FieldBox"] = new Style(typeof(TextBox))
        {
            Setters =
            {
                new Setter(BackgroundProperty, Background),
                new Setter(ForegroundProperty, Foreground),
                new Setter(TextBox.CaretBrushProperty, Foreground),
                new Setter(BorderBrushProperty, Res("Pd.Border")),
                new Setter(PaddingProperty, new Thickness(6, 4, 6, 4)),
            },
        };
        Content = _scroll = new ScrollViewer { Content = _page, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        Render(Section.Workspaces, true);
    }

    Brush Res(string key) => (Brush)Resources[key];
    Style Look(string key) => (Style)Resources[key];

    TextBlock Muted(string text, Thickness margin, double size) => new()
    {
        Text = text,
        Margin = margin,
        FontSize = size,
        Foreground = new SolidColorBrush(Color.FromArgb(0x99, 0xF2, 0xF2, 0xF7)),
    };

    static StackPanel Stack(Orientation orientation, params UIElement[] children)
    {
        var stack = new StackPanel { Orientation = orientation };
        foreach (var child in children) stack.Children.Add(child);
        return stack;
    }

    /// <summary>Rebuilds the page. Only a new section scrolls back to the top; a redraw after an
    /// edit keeps its place, since the scroller itself stays.</summary>
    void Render(Section section, bool toTop)
    {
        _page.Children.Clear();
        switch (section)
        {
            case Section.Workspaces:
                _page.Children.Add(new TextBlock { Text = Loc.T("Workspaces"), FontSize = 24, FontWeight = FontWeights.SemiBold });
                _page.Children.Add(Muted(Loc.T("Drag a tile to move it, pull it off the dock to remove it, or drop files from Explorer onto a dock."),
                    new Thickness(0, 4, 0, 8), 12.5));
                foreach (var space in _host.Dock.Spaces)
                {
                    _page.Children.Add(new TextBlock { Text = space.Name, FontSize = 16, Margin = new Thickness(0, 16, 0, 8) });
                    _page.Children.Add(DockPreview(space));
                    _page.Children.Add(Stack(Orientation.Horizontal,
                        Picker(Loc.T("Add app…"), () => AddApp(space)),
                        Picker(Loc.T("Add folder…"), () => AddFolder(space))));
                }
                break;
        }
        if (toTop) _scroll.ScrollToTop();
    }

    static Button Picker(string text, Action pick)
    {
        var button = new Button { Content = text, Margin = new Thickness(0, 8, 8, 0), Padding = new Thickness(12, 4, 12, 4) };
        button.Click += (_, _) => pick();
        return button;
    }

    /// <summary>A program or shortcut, pinned the dock's way: before the folders, and not twice.</summary>
    void AddApp(Workspace space)
    {
        var dialog = new OpenFileDialog
        {
            Title = Loc.T("Add an app"),
            Filter = Loc.T("Programs and shortcuts") + "|*.exe;*.lnk",
        };
        if (dialog.ShowDialog(this) != true) return;
        // Pinned on a copy, so the dock only changes through SetItems.
        var edited = space with { Items = [.. space.Items] };
        if (edited.Pin(DockItem.App(dialog.FileName))) _host.Dock.SetItems(space.Id, edited.Items);
    }

    void AddFolder(Workspace space)
    {
        var dialog = new OpenFolderDialog { Title = Loc.T("Add a folder") };
        if (dialog.ShowDialog(this) == true)
            _host.Dock.SetItems(space.Id, [.. space.Items, DockItem.Folder(dialog.FolderName)]);
    }

    /// <summary>Redraws the page when this workspace changes, from here or anywhere else. Frames
    /// load again on every redraw, so each workspace subscribes once, until the window closes.</summary>
    void RouteSpaceEvents(Workspace space)
    {
        if (!_routed.Add(space.Id)) return;
        // Deferred, so the tile whose handler made the change is not torn down inside it.
        Action<Guid> changed = id =>
        {
            if (id == space.Id) Dispatcher.InvokeAsync(() => Render(Section.Workspaces, false));
        };
        _host.Dock.Changed += changed;
        Closed += (_, _) => _host.Dock.Changed -= changed;
    }

    /// <summary>Files from Explorer: the caret marks the gap between tiles nearest the pointer.</summary>
    new void PreviewDragOver(Workspace space, List<PreviewTile> tiles, Border caret, Grid stage, DragEventArgs e)
    {
        e.Handled = true;
        // Nothing to drop when every path is an app this workspace already pins.
        var adds = e.Data.GetData(DataFormats.FileDrop) is string[] paths
            && paths.Any(p => Directory.Exists(p) || !space.Pins(p));
        e.Effects = adds ? DragDropEffects.Copy : DragDropEffects.None;
        if (!adds || Gap(tiles, stage, e.GetPosition(stage)) is not { } gap)
        {
            caret.Visibility = Visibility.Collapsed;
            return;
        }
        Canvas.SetLeft(caret, gap.At.X - caret.Width / 2);
        Canvas.SetTop(caret, gap.At.Y - caret.Height / 2);
        caret.Visibility = Visibility.Visible;
    }

    /// <summary>One item per dropped path at the caret's gap: a folder as a folder, anything else as
    /// an app, leaving out apps the workspace already pins.</summary>
    new void PreviewDrop(Workspace space, List<PreviewTile> tiles, Border caret, DragEventArgs e)
    {
        caret.Visibility = Visibility.Collapsed;
        if (e.Data.GetData(DataFormats.FileDrop) is not string[] paths) return;
        // The caret's layer covers the stage, so the gap is found in the same place it was shown.
        var layer = (Canvas)caret.Parent;
        var edited = space with { Items = [.. space.Items] };
        var at = Gap(tiles, layer, e.GetPosition(layer))?.Index ?? edited.Items.Count;
        foreach (var path in paths)
        {
            if (Directory.Exists(path)) edited.Items.Insert(at++, DockItem.Folder(path));
            else if (!edited.Pins(path)) edited.Items.Insert(at++, DockItem.App(path));
        }
        _host.Dock.SetItems(space.Id, edited.Items);
    }

    /// <summary>The gap nearest <paramref name="pointer"/>: before each tile, or after the last;
    /// its index in the workspace's items and its centre in <paramref name="relativeTo"/>'s coordinates.</summary>
    static (int Index, Point At)? Gap(List<PreviewTile> tiles, UIElement relativeTo, Point pointer)
    {
        if (tiles.Count == 0) return null;
        var last = tiles[^1];
        return tiles
            .Select(t => (t.Item, At: t.Element.TranslatePoint(new Point(0, t.Element.ActualHeight / 2), relativeTo)))
            .Append((Item: last.Item + 1, At: last.Element.TranslatePoint(new Point(last.Element.ActualWidth, last.Element.ActualHeight / 2), relativeTo)))
            .MinBy(g => Math.Abs(g.At.X - pointer.X));
    }
}
