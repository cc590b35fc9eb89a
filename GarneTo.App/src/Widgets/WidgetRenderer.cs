using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using GarneTo.App.Ui;
using GarneTo.Core;
using GarneTo.Core.Icons;
using Rgb = GarneTo.Core.Icons.WidgetContrast.Rgb;

namespace GarneTo.App.Widgets;

/// <summary>
/// Draws a widget as a rounded card in its tint with its name, and live content for the kinds
/// whose sources the app holds: the Files and Screenshots folders and the network counters. The
/// other kinds draw as their card and name until their sources exist.
/// </summary>
internal sealed class WidgetRenderer
{
    /// <summary>The neutral dark glass a widget without a colour of its own wears.</summary>
    static readonly Rgb Glass = new(0x1E, 0x1E, 0x22);
    static readonly Typeface Face = new(new FontFamily("Segoe UI Variable Text, Segoe UI"), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);

    /// <summary>One watch per widget, so each keeps its own idea of what was already seen.</summary>
    readonly Dictionary<Guid, FolderWatch> _watches = [];
    readonly NetworkMeter _network = new();

    /// <param name="icon">The dock's icon size, which the card's corners, padding and text follow.</param>
    /// <param name="press">How far a press has pushed the card in, 0 to 1.</param>
    /// <param name="hot">The pointer is on the widget, so it is being looked at: new files count as seen.</param>
    /// <param name="cursor">The pointer in <paramref name="bounds"/>' coordinates, lit up while hot.</param>
    public void Draw(DrawingContext dc, DockWidget widget, Rect bounds, double icon, double press, bool hot, Point? cursor)
    {
        var card = Rect.Inflate(bounds, -bounds.Width * 0.02 * press, -bounds.Height * 0.02 * press);
        var radius = icon * 0.22;
        var tint = Rgb.Parse(widget.Settings.TintHex) ?? Rgb.Parse(widget.Settings.ColorHex);
        var fill = tint ?? Glass;
        dc.DrawRoundedRectangle(new SolidColorBrush(ToColor(fill, tint is null ? (byte)0xB3 : (byte)0xF2)),
            new Pen(new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF)), 1), card, radius, radius);
        if (hot && cursor is { } at)
        {
            dc.PushClip(new RectangleGeometry(card, radius, radius));
            dc.DrawEllipse(new RadialGradientBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF), Colors.Transparent), null, at, icon, icon);
            dc.Pop();
        }

        // White ink, darkened only as far as a light tint needs it to stay readable.
        var ink = new SolidColorBrush(ToColor(WidgetContrast.Ink(Rgb.White, [fill], 4.5)));
        var pad = icon * 0.16;
        var line = new Point(card.Left + pad, card.Top + pad);
        line.Y += Text(dc, widget.Name, ink, icon * 0.2, line, card.Width - 2 * pad);
        string[] content = widget.Kind switch
        {
            WidgetKind.Files => Folder(Watch(widget, () => widget.Settings.FolderPath ?? Downloads, "*"), hot),
            WidgetKind.Screenshots => Folder(Watch(widget, () => Screenshots, "*.png"), hot),
            WidgetKind.Network => Network(),
            _ => [],
        };
        foreach (var text in content)
            line.Y += Text(dc, text, ink, icon * 0.17, line, card.Width - 2 * pad);
        if (widget.Kind == WidgetKind.Network && widget.Style() == "graph")
            Graph(dc, new Rect(card.Left + pad, line.Y, card.Width - 2 * pad, Math.Max(card.Bottom - pad - line.Y, 0)), ink);
    }

    static string Downloads => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
    static string Screenshots => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Screenshots");

    FolderWatch Watch(DockWidget widget, Func<string> folder, string pattern)
    {
        if (!_watches.TryGetValue(widget.Id, out var watch))
            _watches[widget.Id] = watch = new FolderWatch(folder, pattern);
        return watch;
    }

    static string[] Folder(FolderWatch watch, bool hot)
    {
        if (hot) watch.MarkSeen();
        var newest = watch.Latest(1);
        return [string.Format(Loc.T("{0} new"), watch.NewCount), newest.Count > 0 ? Path.GetFileName(newest[0]) : Loc.T("Nothing yet")];
    }

    string[] Network()
    {
        var (down, up) = _network.Rate();
        return [$"↓ {Speed(down)}   ↑ {Speed(up)}"];
    }

    static string Speed(double bytesPerSecond) => bytesPerSecond switch
    {
        >= 1 << 20 => $"{bytesPerSecond / (1 << 20):0.0} MB/s",
        >= 1 << 10 => $"{bytesPerSecond / (1 << 10):0} KB/s",
        _ => $"{bytesPerSecond:0} B/s",
    };

    /// <summary>The download rate over the meter's history, its peak at the top of the area.</summary>
    void Graph(DrawingContext dc, Rect area, Brush ink)
    {
        var history = _network.History;
        if (history.Count < 2 || area.Height <= 0) return;
        var peak = Math.Max(history.Max(h => h.down), 1);
        Point At(int i) => new(area.Left + area.Width * i / (history.Count - 1), area.Bottom - area.Height * history[i].down / peak);
        var graph = new StreamGeometry();
        using (var figure = graph.Open())
        {
            figure.BeginFigure(At(0), false, false);
            figure.PolyLineTo(Enumerable.Range(1, history.Count - 1).Select(At).ToList(), true, true);
        }
        dc.DrawGeometry(null, new Pen(ink, 1.5), graph);
    }

    /// <summary>One line of text, cut with an ellipsis to the width; returns its height.</summary>
    static double Text(DrawingContext dc, string text, Brush ink, double size, Point at, double width)
    {
        var pixelsPerDip = Application.Current?.MainWindow is { } window ? VisualTreeHelper.GetDpi(window).PixelsPerDip : 1;
        var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Face, size, ink, pixelsPerDip)
        {
            MaxTextWidth = Math.Max(width, 1),
            MaxLineCount = 1,
            Trimming = TextTrimming.CharacterEllipsis,
        };
        dc.DrawText(formatted, at);
        return formatted.Height;
    }

    static Color ToColor(Rgb colour, byte alpha = 0xFF) => Color.FromArgb(alpha, colour.R, colour.G, colour.B);
}
