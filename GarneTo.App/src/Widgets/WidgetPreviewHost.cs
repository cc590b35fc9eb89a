/*
 * Draws one dock widget offscreen through a WidgetRenderer at a fixed icon size, never hot and
 * with no cursor. A Style helper returns a widget's style setting, with null mapped to an empty
 * string.
 */
using System.Windows;
using System.Windows.Media;
using GarneTo.Core;

namespace GarneTo.App.Widgets;

/// <summary>
/// Offscreen WPF host that draws a widget.
/// </summary>
internal sealed class WidgetPreviewHost : FrameworkElement
{
    readonly WidgetRenderer _renderer;
    readonly DockWidget _widget;
    readonly double _icon;

    public WidgetPreviewHost(WidgetRenderer renderer, DockWidget widget, double icon)
    {
        _renderer = renderer;
        _widget = widget;
        _icon = icon;
        // Span icons plus a gap of 1/16 icon between each pair; icon 64 with span 2 gives 128 + 4
        // = 132.
        Width = icon * widget.Span + icon * 0.0625 * (widget.Span - 1);
        Height = icon;
        IsHitTestVisible = false;
        RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
    }

    protected override void OnRender(DrawingContext dc) =>
        _renderer.Draw(dc, _widget, new Rect(0, 0, Width, Height), _icon, 0,
            hot: false, cursor: null);
}

static class WidgetExtensions
{
    public static string Style(this DockWidget widget) => widget.Settings.Style ?? "";
}
