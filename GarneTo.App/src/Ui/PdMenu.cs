using System.Windows.Controls;
using System.Windows.Media;

namespace GarneTo.App.Ui;

/// <summary>The dock's context menus: plain WPF menus whose items carry a Segoe Fluent Icons glyph.</summary>
internal static class PdMenu
{
    static readonly FontFamily Glyphs = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    public static ContextMenu Create() => new();

    /// <summary>Adds an item that runs <paramref name="onClick"/>. <paramref name="shortcut"/> is
    /// shown at the item's end, a disabled item is greyed out, and a checked one carries a tick.</summary>
    public static void Item(ContextMenu menu, string text, string glyph, Action onClick,
        string? shortcut = null, bool enabled = true, bool isChecked = false)
    {
        var item = new MenuItem
        {
            Header = text,
            Icon = new TextBlock { Text = glyph, FontFamily = Glyphs, FontSize = 14 },
            InputGestureText = shortcut ?? "",
            IsEnabled = enabled,
            IsChecked = isChecked,
        };
        item.Click += (_, _) => onClick();
        menu.Items.Add(item);
    }
}
