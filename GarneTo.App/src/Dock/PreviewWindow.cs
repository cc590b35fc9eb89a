/*
 * Shows a topmost, non-activating strip of live thumbnails for up to six windows of one app,
 * placed beside a dock anchor. Present registers thumbnails against this window's handle and sizes
 * each column from its source's aspect ratio. It then sizes and places the strip for the dock edge
 * inside the monitor's work area, lays out titles, close buttons, placeholders and click areas on
 * the canvas, and tells the thumbnail API where to draw in device pixels. Registered handles are
 * kept so each Present and Dismiss can unregister them before anything is rebuilt or hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using GarneTo.App.Native;
using GarneTo.Core;

namespace GarneTo.App.Dock;

// Columns with 10px padding and a 10px gap, a title line above each, and a 128px tall
// preview.  The strip itself is a glass window.
internal sealed class PreviewWindow : Window
{
    /// <summary>
    /// All sizes are in DIPs; for example the strip height is 24 + 128 + 20 = 172.
    /// </summary>
    private const double Pad = 10, Gap = 10, TitleHeight = 24, MaxThumbHeight = 128, MaxThumbWidth = 220, MinThumbWidth = 120;
    private readonly Canvas _canvas = new();
    private readonly DockTheme _theme;
    /// <summary>
    /// Holds only nonzero handles, and every one must be unregistered before the next layout or on
    /// hiding.
    /// </summary>
    private readonly List<nint> _thumbnails = [];
    /// <summary>
    /// Records each shown window with its thumbnail cell and handle, in left-to-right order.
    /// </summary>
    private List<(AppWindow Window, Rect Cell, nint Thumbnail)> _cells = [];
    public bool IsPointerInside { get; private set; }

    public event Action? PointerLeft;

    public PreviewWindow(DockTheme theme)
    {
        _theme = theme;
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        // Showing the strip does not take focus away from the window the user is in.
        ShowActivated = false;
        Topmost = true;
        Background = Brushes.Transparent;
        Title = "GarneTo Previews";
        Content = _canvas;
        MouseEnter += (_, _) => IsPointerInside = true;
        // The flag is cleared before PointerLeft fires, so handlers read false.
        MouseLeave += (_, _) => { IsPointerInside = false; PointerLeft?.Invoke(); };
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The preview sits over arbitrary content, so the strip is glass itself.
        Glass.Dress(this, _theme.GlassTint);
    }

    public void Present(IReadOnlyList<AppWindow> windows, BitmapSource? icon, double anchorX, double bottom,
        DockEdge edge = DockEdge.Bottom)
    {
        // Showing first gives the window a handle, without which the handle read below is zero and
        // registration cannot target this window.
        if (!IsVisible) Show();
        var hwnd = new WindowInteropHelper(this).Handle;
        // Position on the dock's monitor first, then work in DIPs.
        var monitor = Monitors.At((int)anchorX, (int)bottom); // still device pixels here
        Monitors.MoveOnto(this, monitor);
        // Conversion happens after MoveOnto so the scale is the target monitor's; at 150% an
        // anchor of 1500 becomes 1000.
        anchorX /= VisualTreeHelper.GetDpi(this).DpiScaleX;
        bottom /= VisualTreeHelper.GetDpi(this).DpiScaleX;
        // Drops the previous registrations and visuals so repeated calls don't stack columns.
        ClearThumbnails();
        _canvas.Children.Clear();

        // Windows beyond the sixth get no column.
        var count = Math.Min(windows.Count, 6);
        var columns = new List<(AppWindow Window, double ThumbWidth, nint Thumbnail)>();
        for (var i = 0; i < count; i++)
        {
            var window = windows[i];
            var thumbnail = Thumbnails.Register(hwnd, window.Handle); // 0 when unavailable
            // Without a thumbnail the size is (0, 0), which makes the width fall back to 165; a
            // 1920x1080 source gives 128*1920/1080 ≈ 227.6, clamped to 220, and 800x1000 gives
            // 102.4, raised to 120.
            var (sourceWidth, sourceHeight) = thumbnail != 0 ? Thumbnails.SourceSize(thumbnail) : (0, 0);
            // Height is fixed at 128 and the width follows the source aspect.
            var thumbWidth = sourceHeight > 0 ? Math.Clamp(MaxThumbHeight * sourceWidth / sourceHeight,
                MinThumbWidth, MaxThumbWidth) : 165;
            columns.Add((window, thumbWidth, thumbnail));
            if (thumbnail != 0) _thumbnails.Add(thumbnail);
        }
        // Example: columns of 220, 165 and 120 give 20 + 505 + 20 = 545.
        var contentWidth = 2 * Pad + columns.Sum(c => c.ThumbWidth) + Gap * Math.Max(0, columns.Count - 1);
        // The extra 20 leaves 10 between title and thumbnail (cells start at 34) and 10 below the
        // thumbnail's bottom at 162.
        var contentHeight = TitleHeight + MaxThumbHeight + 20;
        Width = contentWidth;
        Height = contentHeight;
        // The work area is converted with the same scale so it can be compared with the DIP
        // position and size.
        var work = monitor.WorkIn(VisualTreeHelper.GetDpi(this).DpiScaleX);
        switch (edge)
        {
            case DockEdge.Left:
                // For side docks the bottom argument acts as the vertical centre, and the strip is
                // clamped 4 DIPs inside the work area's top and bottom.
                Left = anchorX;
                Top = Math.Clamp(bottom - contentHeight / 2, work.Top + 4, work.Bottom - contentHeight - 4);
                break;
            case DockEdge.Right:
                Left = anchorX - contentWidth;
                Top = Math.Clamp(bottom - contentHeight / 2, work.Top + 4, work.Bottom - contentHeight - 4);
                break;
            case DockEdge.Top:
                // The Math.Max keeps the lower bound no greater than the upper one when the strip
                // is wider than the work area, which pins it 4 DIPs from the left.
                Left = Math.Clamp(anchorX - contentWidth / 2, work.Left + 4, Math.Max(work.Left + 4, work.Right - contentWidth - 4));
                Top = bottom;
                break;
            default:
                Left = Math.Clamp(anchorX - contentWidth / 2, work.Left + 4, Math.Max(work.Left + 4, work.Right - contentWidth - 4));
                // A bottom dock puts the strip directly above the anchor; a top dock hangs it
                // below.
                Top = bottom - contentHeight;
                break;
        }

        // Canvas layout is in DIPs, but thumbnail rectangles must be given in device pixels.
        var scale = VisualTreeHelper.GetDpi(this).DpiScaleX;
        _cells = [];
        var x = Pad;
        foreach (var (window, thumbWidth, thumbnail) in columns)
        {
            var cell = new Rect(x, TitleHeight + 10, thumbWidth, MaxThumbHeight);
            AddTitle(window.Title, x, thumbWidth);
            AddCloseButton(window, x + thumbWidth);
            if (thumbnail != 0)
            {
                // DWM thumbnails cover the whole source; fit it into the cell like object-fit.
                var (sourceWidth, sourceHeight) = Thumbnails.SourceSize(thumbnail);
                // Math.Max avoids dividing by zero; a 1920x1080 source in a 220x128 cell gets fit
                // ≈ 0.1146, drawn at 220x123.75, centred about 2.1 DIPs down.
                var fit = Math.Min(cell.Width / Math.Max(1, sourceWidth), cell.Height / Math.Max(1, sourceHeight));
                var drawnWidth = sourceWidth * fit;
                var drawnHeight = sourceHeight * fit;
                var left = cell.Left + (cell.Width - drawnWidth) / 2;
                var top = cell.Top + (cell.Height - drawnHeight) / 2;
                Thumbnails.Show(thumbnail,
                    (int)Math.Round(left * scale), (int)Math.Round(top * scale),
                    (int)Math.Round((left + drawnWidth) * scale), (int)Math.Round((top + drawnHeight) * scale));
            }
            // Minimised windows also get the placeholder, since their thumbnail may show nothing
            // useful.
            if (thumbnail == 0 || AppWindows.IsMinimized(window.Handle)) AddPlaceholder(cell, icon);
            // Added after the placeholder so the click area lies above it in canvas order.
            AddHitArea(window, cell);
            _cells.Add((window, cell, thumbnail));
            // Advances past the column and its gap to the next column's left edge.
            x += thumbWidth + Gap;
        }
    }

    private void ClearThumbnails()
    {
        foreach (var thumbnail in _thumbnails) Thumbnails.Unregister(thumbnail);
        _thumbnails.Clear();
    }

    private void AddTitle(string title, double x, double width)
    {
        // The width leaves 22 DIPs at the right for the 18-DIP close button.
        var label = new TextBlock
        {
            Text = title,
            Width = width - 22,
            FontFamily = new FontFamily("Segoe UI Variable Text, Segoe UI"),
            FontSize = 12,
            Foreground = new SolidColorBrush(_theme.TooltipText),
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Canvas.SetLeft(label, x + 2);
        Canvas.SetTop(label, 12);
        _canvas.Children.Add(label);
    }

    // Shown when DWM declines to supply a thumbnail (minimised or awkward windows).
    private void AddPlaceholder(Rect rect, BitmapSource? icon)
    {
        // A faint grey rounded box filling the cell, with the app icon centred on it when one is
        // given.
        var box = new Rectangle
        {
            Width = rect.Width,
            Height = rect.Height,
            RadiusX = 6,
            RadiusY = 6,
            Fill = new SolidColorBrush(Color.FromArgb(38, 128, 128, 128))
        };
        Canvas.SetLeft(box, rect.Left);
        Canvas.SetTop(box, rect.Top);
        _canvas.Children.Add(box);
        if (icon is null) return;
        var image = new Image { Source = icon, Width = 48, Height = 48, Opacity = 0.85 };
        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
        Canvas.SetLeft(image, rect.Left + (rect.Width - 48) / 2);
        Canvas.SetTop(image, rect.Top + (rect.Height - 48) / 2);
        _canvas.Children.Add(image);
    }

    // Covers the preview and its title so a single click activates the window.
    private void AddHitArea(AppWindow window, Rect rect)
    {
        // The nearly invisible fill makes the whole area, not just its border, respond to the
        // mouse; the border only shows on hover.
        var hit = new Border
        {
            Width = rect.Width,
            Height = rect.Height + TitleHeight,
            CornerRadius = new CornerRadius(6),
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)),
            BorderThickness = new Thickness(2),
            Cursor = Cursors.Hand
        };
        hit.MouseEnter += (_, _) => hit.BorderBrush = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));
        hit.MouseLeave += (_, _) => hit.BorderBrush = null;
        hit.MouseLeftButtonUp += (_, _) =>
        {
            AppWindows.Activate(window.Handle);
            Dismiss();
        };
        Canvas.SetLeft(hit, rect.Left);
        // Moved up by the title height so it spans from 10 to 162, covering title and preview.
        Canvas.SetTop(hit, rect.Top - TitleHeight);
        _canvas.Children.Add(hit);
    }

    private void AddCloseButton(AppWindow window, double right)
    {
        var close = new Border
        {
            Width = 18,
            Height = 18,
            CornerRadius = new CornerRadius(9),
            Background = new SolidColorBrush(Color.FromArgb(51, 128, 128, 128)),
            Child = new TextBlock
            {
                Text = "✕",
                FontSize = 9,
                Foreground = new SolidColorBrush(_theme.TooltipText),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            },
            Cursor = Cursors.Hand,
            ToolTip = "Close window"
        };
        close.MouseEnter += (_, _) => close.Background = new SolidColorBrush(Color.FromRgb(0xE8, 0x48, 0x48));
        close.MouseLeave += (_, _) => close.Background = new SolidColorBrush(Color.FromArgb(51, 128, 128, 128));
        close.MouseLeftButtonUp += (_, e) =>
        {
            AppWindows.Close(window.Handle);
            // The close button sits above the overlapping click area (ZIndex 10); marking the
            // event handled stops ancestors from treating the click further.
            e.Handled = true;
            Dismiss();
        };
        // Right-aligned to the column's edge, on the title line.
        Canvas.SetLeft(close, right - 18);
        Canvas.SetTop(close, 12);
        Panel.SetZIndex(close, 10);
        _canvas.Children.Add(close);
    }

    /// <summary>
    /// Hides rather than closes, so the same window is reused by the next Present; PointerLeft is
    /// not raised here.
    /// </summary>
    public void Dismiss()
    {
        ClearThumbnails();
        _canvas.Children.Clear();
        IsPointerInside = false;
        Hide();
    }
}
