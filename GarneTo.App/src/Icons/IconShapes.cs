using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GarneTo.Core;

namespace GarneTo.App.Icons;

/// <summary>Presents an icon the way the preferences' <see cref="DockStyle.IconShape"/> asks.</summary>
internal static class IconShapes
{
    static readonly Brush Plate = new LinearGradientBrush(Color.FromRgb(0xFA, 0xFA, 0xFC), Color.FromRgb(0xE2, 0xE2, 0xE8), 90);

    /// <summary>Null stays null; <c>Original</c> as it is, <c>Plates</c> on a rounded plate,
    /// <c>Uniform</c> clipped to one rounded square.</summary>
    public static BitmapSource? Apply(BitmapSource? icon) => icon is null ? null : App.Current.Settings.Dock.IconShape switch
    {
        IconShape.Plates => Draw(icon, plate: true),
        IconShape.Uniform => Draw(icon, plate: false),
        _ => icon,
    };

    static BitmapSource Draw(BitmapSource icon, bool plate)
    {
        var size = Math.Max(icon.PixelWidth, icon.PixelHeight);
        var square = new Rect(0, 0, size, size);
        // The squircle-like radius the dock's tiles use.
        var radius = size * 0.225;
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            if (plate)
            {
                dc.DrawRoundedRectangle(Plate, null, square, radius, radius);
                dc.DrawImage(icon, Rect.Inflate(square, -size * 0.14, -size * 0.14));
            }
            else
            {
                dc.PushClip(new RectangleGeometry(square, radius, radius));
                dc.DrawImage(icon, square);
                dc.Pop();
            }
        }
        var shaped = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
        shaped.Render(visual);
        shaped.Freeze();
        return shaped;
    }
}
