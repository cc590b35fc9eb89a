/*
 * Builds the settings window's miniature dock for one workspace: a wallpaper-backed stage with a
 * row of tiles for its items, and a thin divider before the first folder. Each tile can be
 * press-dragged to reorder it within its own group (apps or folders) or pulled off vertically to
 * remove it, and it has a right-click menu to rename or remove. Every change copies space.Items,
 * edits the copy and hands it to _host.Dock.SetItems in one call. Icons and names resolve through
 * overrides and static caches. Drags from outside the preview go through PreviewDragOver and
 * PreviewDrop, which place the accent caret.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using GarneTo.App.Dock;
using GarneTo.App.Icons;
using GarneTo.App.Native;
using GarneTo.App.Widgets;
using GarneTo.Core;

namespace GarneTo.App.Ui;

internal sealed partial class SettingsWindow : Window
{
    /// <summary>The dock as the user has it — what the pickers act on. Mirrors the floating
    /// dock exactly so adding an item here is the same as adding it there.</summary>
    FrameworkElement DockPreview(Workspace space)
    {
        var items = space.Items;
        var tiles = new List<PreviewTile>();
        var bar = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        // FindIndex gives -1 when there is no folder, so no divider is drawn then. The i > 0 test
        // also skips it when a folder comes first: [App, App, Folder] gets a divider before index
        // 2, but [Folder, App] gets none.
        var firstFolder = items.FindIndex(i => i.Kind == DockItemKind.Folder);
        for (var i = 0; i < items.Count; i++)
        {
            var it = items[i];
            if (i == firstFolder && i > 0)
            {
                bar.Children.Add(new Border
                {
                    Width = 1,
                    Height = 28,
                    Margin = new Thickness(7, 0, 7, 0),
                    Background = new SolidColorBrush(Color.FromArgb(85, 255, 255, 255)),
                });
            }
            // Items that PreviewTileFor rejects get no tile, but i still counts them. Each tile
            // therefore keeps its index into space.Items, not its position in the row.
            if (PreviewTileFor(it) is not { } icon) continue;
            var tile = new Border
            {
                Child = icon,
                Margin = new Thickness(2.5, 0, 2.5, 0),
                Background = Brushes.Transparent,
                RenderTransform = new TranslateTransform(),
                Cursor = Cursors.Hand,
                ToolTip = it.Kind == DockItemKind.Spacer ? Loc.T("Spacer") : TileName(it),
            };
            ToolTipService.SetInitialShowDelay(tile, 500);
            // The index stored here is what the drag and menu handlers use as tile.Item to address
            // space.Items.
            tiles.Add(new PreviewTile(tile, i, it.Kind == DockItemKind.Folder));
            bar.Children.Add(tile);
        }
        // The empty-state text appears whenever no tile was built, even if the workspace has items
        // that all failed to resolve.
        var barView = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(0, 0, 0, 14),
            Padding = new Thickness(8, 7, 8, 7),
            MinWidth = 120,
            MinHeight = 54,
            CornerRadius = new CornerRadius(14),
            Background = new SolidColorBrush(Color.FromArgb(140, 30, 30, 36)),
            BorderBrush = new SolidColorBrush(Color.FromArgb(64, 255, 255, 255)),
            BorderThickness = new Thickness(1),
            Effect = new DropShadowEffect
            { BlurRadius = 18, ShadowDepth = 3, Direction = 270, Opacity = 0.35 },
            Child = tiles.Count > 0 ? bar : new TextBlock
            {
                Text = Loc.T("Nothing here yet. Add an app or a folder below."),
                Foreground = new SolidColorBrush(Color.FromArgb(204, 255, 255, 255)),
                FontSize = 12.5,
                Margin = new Thickness(14, 0, 14, 0),
                VerticalAlignment = VerticalAlignment.Center,
            },
        };
        // Insertion mark — shown while something is dragged over the preview.
        var caret = new Border
        {
            Width = 3,
            Height = 46,
            CornerRadius = new CornerRadius(1.5),
            Background = Res("Pd.AccentBrush"),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Visibility = Visibility.Collapsed,
            IsHitTestVisible = false,
        };
        // Layers stack in order: wallpaper, a darkening gradient, the scaled bar, then the caret
        // canvas on top. The canvas ignores hit-testing, so drag events still reach the frame.
        var stage = new Grid { Height = 168, ClipToBounds = true };
        stage.Children.Add(new Border { Background = Wallpaper() });
        stage.Children.Add(new Border
        {
            Background = new LinearGradientBrush(Color.FromArgb(0, 0, 0, 0), Color.FromArgb(89, 0, 0, 0), 90),
        });
        // DownOnly lets a long bar shrink to fit the stage width, but a short bar is never
        // enlarged.
        stage.Children.Add(new Viewbox
        {
            Stretch = Stretch.Uniform,
            StretchDirection = StretchDirection.DownOnly,
            Margin = new Thickness(16, 0, 16, 0),
            VerticalAlignment = VerticalAlignment.Bottom,
            Child = barView,
        });
        var guides = new Canvas { IsHitTestVisible = false };
        guides.Children.Add(caret);
        stage.Children.Add(guides);
        var frame = new Border
        {
            CornerRadius = new CornerRadius(14),
            BorderBrush = Res("Pd.Border"),
            BorderThickness = new Thickness(1),
            Child = stage,
            AllowDrop = true,
        };
        frame.Loaded += (_, _) => RouteSpaceEvents(space);
        // CornerRadius on the border does not clip its children, so the clip is rebuilt at each
        // size change to keep the wallpaper inside the rounded corners.
        frame.SizeChanged += (_, _) =>
            frame.Clip = new RectangleGeometry(new Rect(frame.RenderSize), 14, 14);
        // Every tile gets the full tile list so it can work out its own section for reordering.
        foreach (var tile in tiles)
            WireTile(space, tile, tiles, bar, barView);
        frame.DragOver += (_, e) => PreviewDragOver(space, tiles, caret, stage, e);
        frame.DragLeave += (_, _) => caret.Visibility = Visibility.Collapsed;
        frame.Drop += (_, e) => PreviewDrop(space, tiles, caret, e);
        return frame;
    }

    FrameworkElement? PreviewTileFor(DockItem item)
    {
        switch (item.Kind)
        {
            case DockItemKind.Widget:
                // A widget target must parse as a Guid and resolve to a live widget. Otherwise the
                // item gets no tile at all.
                if (Guid.TryParse(item.Target, out var wid) && _host.Dock.Widget(wid) is { } widget)
                    return new WidgetPreviewHost(_host.Dock.Widgets, widget, PreviewIcon);
                return null;
            case DockItemKind.Spacer:
                // Only the target "small" gives a 20-wide spacer. Any other spacer target is a
                // full icon wide.
                var size = item.Target == "small" ? 20 : PreviewIcon;
                return new System.Windows.Shapes.Rectangle
                {
                    Width = size,
                    Height = PreviewIcon,
                    RadiusX = 8,
                    RadiusY = 8,
                    Stroke = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255)),
                    StrokeDashArray = new DoubleCollection { 3, 3 },
                    StrokeThickness = 1,
                };
            case DockItemKind.App:
            case DockItemKind.Folder:
                var launcher = item.Kind == DockItemKind.App && item.Target == DockItem.LauncherTarget;
                if (launcher)
                {
                    // With the launcher hidden in settings, its item stays in the list but gets no
                    // tile in the preview.
                    if (!_host.Settings.Dock.ShowsLauncher) return null;
                    return new Image
                    {
                        Source = IconOverrides.Shared.Image(DockItem.LauncherTarget) ?? DockView.LauncherIcon,
                        Width = PreviewIcon,
                        Height = PreviewIcon,
                    };
                }
                if (ItemIcon(item.Target) is { } icon)
                    return new Image { Source = icon, Width = PreviewIcon, Height = PreviewIcon };
                // When no icon resolves, a faint rounded square keeps the slot visible and
                // draggable.
                return new Border
                {
                    Width = PreviewIcon,
                    Height = PreviewIcon,
                    CornerRadius = new CornerRadius(10),
                    Background = new SolidColorBrush(Color.FromArgb(51, 255, 255, 255)),
                };
            default:
                return null;
        }
    }

    /// <summary>
    /// Resolution order: a live widget's name, then a generic "Widget", then "Start" for the
    /// launcher, then the user's Title, then the shell name.
    /// </summary>
    internal static string TileName(DockItem item) => item.Kind switch
    {
        DockItemKind.Widget when Guid.TryParse(item.Target, out var id) && App.Current.Dock.Widget(id) is { } w => w.Name,
        DockItemKind.Widget => Loc.T("Widget"),
        _ when item.Target == DockItem.LauncherTarget => Loc.T("Start"),
        _ => item.Title ?? ShellName(item.Target),
    };

    /// <summary>The icon a target resolves to in the Dock — the same artwork the Dock will
    /// draw: an override wins outright; otherwise the shell's (catalog cache first, the shell
    /// itself for anything not catalogued).</summary>
    internal static BitmapSource? ItemIcon(string target)
    {
        // An override is returned before the cache is consulted, so changing an override takes
        // effect without clearing IconCache.
        if (IconOverrides.Shared.Image(target) is { } forced) return forced;
        // The assignment runs even when both lookups give null, so a failed target is stored and
        // not looked up again. The catalog match ignores case. IconShapes.Apply runs on every
        // call, on the raw cached icon.
        if (!IconCache.TryGetValue(target, out var icon))
            IconCache[target] = icon = AppCatalog.Cached?.FirstOrDefault(
                a => string.Equals(a.Target, target, StringComparison.OrdinalIgnoreCase))?.Icon
                ?? ShellItems.Load(target, 96)?.Icon;
        return IconShapes.Apply(icon);
    }

    /// <summary>Shell-reported name for a target, falling back to its file name.</summary>
    static string ShellName(string target)
    {
        if (NameCache.TryGetValue(target, out var name)) return name;
        // If the shell gives no name, the file name without its extension is used, e.g.
        // C:\Tools\notes.txt gives "notes". Either result is cached.
        return NameCache[target] = ShellItems.Load(target, 16)?.Name ?? Path.GetFileNameWithoutExtension(target);
    }

    void WireTile(Workspace space, PreviewTile tile, List<PreviewTile> tiles, Panel row, Border bar)
    {
        var element = tile.Element;
        // Null means no press is in progress, so MouseMove ignores the pointer.
        Point? pointer = null;
        var dragging = false;
        var removing = false;
        // The space index where the item would land on release. It starts as its own index, which
        // means no move.
        var target = tile.Item;
        // Only tiles of the same kind form the section, so apps and folders reorder within their
        // own group and never cross the divider.
        var section = tiles.Where(t => t.IsFolder == tile.IsFolder).ToList();
        element.MouseEnter += (_, _) => { if (!dragging) element.Background = new SolidColorBrush(Color.FromArgb(31, 255, 255, 255)); };
        element.MouseLeave += (_, _) => { if (!dragging) element.Background = Brushes.Transparent; };
        element.CornerRadius = new CornerRadius(9);
        element.MouseLeftButtonDown += (_, e) =>
        {
            // Positions are taken relative to the row so press and move points can be compared.
            // Capturing the mouse keeps move and release events coming after the pointer leaves
            // the tile.
            pointer = e.GetPosition(row);
            element.CaptureMouse();
            e.Handled = true;
        };
        element.MouseMove += (_, e) =>
        {
            if (pointer is not { } start || e.LeftButton != MouseButtonState.Pressed) return;
            var p = e.GetPosition(row);
            // A 4-pixel dead zone keeps an ordinary click from starting a drag.
            if (!dragging && (p - start).Length < 4)
            {
                return;
            }
            if (!dragging)
            {
                dragging = true;
                element.Background = Brushes.Transparent;
                Panel.SetZIndex(element, 10);
                element.RenderTransformOrigin = new Point(0.5, 0.5);
                // The translate must stay as Children[1], because the cast below depends on it.
                // The other tiles keep the plain TranslateTransform given at construction, which
                // the slide code casts to.
                element.RenderTransform = new TransformGroup
                {
                    Children = { new ScaleTransform(1.08, 1.08), new TranslateTransform() },
                };
            }
            var ghost = (TranslateTransform)((TransformGroup)element.RenderTransform).Children[1];
            ghost.X = p.X - start.X;
            ghost.Y = p.Y - start.Y;
            // Pulling it off the dock is how removal is said.
            removing = Math.Abs(p.Y - start.Y) > 46;
            element.Opacity = removing ? 0.35 : 1;

            // The dragged tile's center decides the slot among its section's tiles.
            var from = section.IndexOf(tile);
            // TranslatePoint includes the render transform, so this is where the dragged tile is
            // now, not its home slot.
            var center = element.TranslatePoint(new Point(element.ActualWidth / 2, 0), row).X;
            var to = 0;
            for (var i = 0; i < section.Count; i++)
            {
                if (i == from) continue;
                var other = section[i].Element;
                var home = other.TranslatePoint(new Point(other.ActualWidth / 2, 0), row).X
                    - ((TranslateTransform)other.RenderTransform).X; // home slot, not the slid position
                // to counts the other tiles whose home center lies left of the dragged center. If
                // tile 0 of three is dragged past the homes of tiles 1 and 2, to becomes 2.
                if (center > home) to++;
            }
            if (removing) to = from;
            // The slot is mapped back to that tile's index in space.Items. Removing then inserting
            // at that index gives the right order in both directions: dragging index 0 to target 2
            // in three items moves it to the end.
            target = section[Math.Clamp(to, 0, section.Count - 1)].Item;
            // Slide-slide: the tiles that move across close the gap as they make room.
            var stride = element.ActualWidth + 5;
            for (var i = 0; i < section.Count; i++)
            {
                if (i == from) continue;
                // Tiles between the old and new slots shift one stride toward the gap. With from=0
                // and to=2, tiles 1 and 2 slide left; the rest return to 0.
                var offset = from < to && i > from && i <= to ? -stride
                    : to < from && i >= to && i < from ? stride
                    : 0;
                var slide = (TranslateTransform)section[i].Element.RenderTransform;
                if (Math.Abs(slide.X - offset) > 0.5) // only animate a change
                    slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(offset, TimeSpan.FromMilliseconds(170))
                    {
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                    });
            }
        };
        // Without a drag, releasing just ends the press and changes nothing.
        element.MouseLeftButtonUp += (_, _) =>
        {
            element.ReleaseMouseCapture();
            var was = dragging;
            pointer = null;
            dragging = false;
            if (!was) return;
            // The dock updates once — at the end — and the grid never empties to do it.
            var reordered = space.Items.ToList();
            if (removing)
            {
                reordered.RemoveAt(tile.Item);
            }
            else if (target != tile.Item)
            {
                var dragged = reordered[tile.Item];
                reordered.RemoveAt(tile.Item);
                reordered.Insert(target, dragged);
            }
            // When nothing changed, the section is redrawn instead of calling SetItems. The redraw
            // clears the scaled and slid transforms.
            if (removing || target != tile.Item) _host.Dock.SetItems(space.Id, reordered);
            else Render(Section.Workspaces, false); // snapped back home
        };
        element.MouseRightButtonUp += (_, e) =>
        {
            e.Handled = true;
            var menu = PdMenu.Create();
            // Rename is offered only for apps and folders, whose Title feeds TileName. Widgets and
            // spacers get only Remove.
            if (space.Items[tile.Item].Kind is DockItemKind.App or DockItemKind.Folder)
            {
                PdMenu.Item(menu, Loc.T("Rename…"), "\uE8AC",
                    () => RenameTile(space, tile.Item, element), null, true, false);
            }
            PdMenu.Item(menu, Loc.T("Remove from Dock"), "\uE77A", () =>
            {
                // Removal works on a copy by the tile's stored index, then replaces the
                // workspace's list in one call.
                var items = space.Items.ToList();
                items.RemoveAt(tile.Item);
                _host.Dock.SetItems(space.Id, items);
            }, null, true, false);
            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
        };
    }

    /// <summary>Lets the user set the name shown for a tile; an empty name falls back to
    /// the app's own.</summary>
    void RenameTile(Workspace space, int index, FrameworkElement anchor)
    {
        var item = space.Items[index];
        // The field starts with the name currently shown, which may be the shell's name and not a
        // stored Title.
        var field = new TextBox { Style = Look("Pd.FieldBox"), Text = TileName(item), Width = 220, FontSize = 13.5 };
        var hint = Muted(Loc.T("The name under this tile in the Dock. Leave it empty for the app's own."), new Thickness(2, 8, 0, 0), 12);
        hint.TextWrapping = TextWrapping.Wrap;
        hint.MaxWidth = 220;
        var popup = new Popup
        {
            PlacementTarget = anchor,
            Placement = PlacementMode.Bottom,
            VerticalOffset = 6,
            AllowsTransparency = true,
            StaysOpen = false,
            PopupAnimation = PopupAnimation.Fade,
            Child = new Border
            {
                Margin = new Thickness(12),
                Padding = new Thickness(12),
                CornerRadius = new CornerRadius(12),
                Background = Res("Pd.FieldFocus"),
                BorderBrush = Res("Pd.Border"),
                BorderThickness = new Thickness(1),
                Effect = new DropShadowEffect { BlurRadius = 18, ShadowDepth = 3, Direction = 270, Opacity = 0.25 },
                Child = Stack(Orientation.Vertical, field, hint),
            },
        };
        // Enter commits and closes the popup, which raises Closed. The flag stops that second
        // commit.
        var done = false;
        field.KeyDown += (_, key) =>
        {
            if (key.Key == Key.Enter && !done)
            {
                done = true;
                Commit(field.Text);
                popup.IsOpen = false;
            }
        };
        popup.Closed += (_, _) =>
        {
            if (!done) Commit(field.Text); // a click away keeps what was typed
        };
        popup.IsOpen = true;
        field.Focus();
        field.SelectAll();

        void Commit(string? name)
        {
            // The workspace is looked up again when committing, not taken from the captured one.
            // Commit does nothing if the workspace is gone or the list has shrunk below index.
            var items = _host.Dock.Spaces.FirstOrDefault(s => s.Id == space.Id)?.Items.ToList();
            if (items == null || index >= items.Count) return;
            // Blank or whitespace input clears Title to null so TileName falls back to the shell
            // name. Any other input is trimmed.
            items[index] = items[index] with
            {
                Title = string.IsNullOrWhiteSpace(name) ? null : name.Trim(),
            };
            _host.Dock.SetItems(space.Id, items);
        }
    }

    /// <summary>The user's desktop wallpaper behind the preview, loaded once; a gradient
    /// where there's no wallpaper.</summary>
    static Brush Wallpaper()
    {
        // A loaded image is kept in the static field. When there is no wallpaper or loading fails,
        // the field stays null and loading is tried again on the next call.
        if (_wallpaper is null)
        {
            try
            {
                var buf = new StringBuilder(520);
                // The buffer's capacity is passed as its size. Loading goes ahead only if the call
                // succeeds and the returned path exists.
                if (SystemParametersInfo(SPI_GETDESKWALLPAPER, (uint)buf.Capacity, buf, 0) && File.Exists(buf.ToString()))
                {
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    // Decoding at 900 pixels wide is enough for the 168-high stage and keeps the
                    // full-size image out of memory.
                    img.DecodePixelWidth = 900;
                    img.UriSource = new Uri(buf.ToString());
                    img.EndInit();
                    // OnLoad reads the file fully at EndInit, and freezing makes the image
                    // read-only so every later brush can share it.
                    img.Freeze();
                    _wallpaper = img;
                }
            }
            catch (Exception e) { Log.Info("wallpaper: " + e.Message); }
        }
        // Each call makes a new brush over the shared image, filled and anchored to the bottom
        // edge where the dock sits. With no image, a fixed gradient is used.
        return _wallpaper is { } wp
            ? new ImageBrush(wp) { Stretch = Stretch.UniformToFill, AlignmentY = AlignmentY.Bottom }
            : new LinearGradientBrush(Color.FromRgb(43, 93, 158), Color.FromRgb(110, 63, 156), 35);
    }
}
