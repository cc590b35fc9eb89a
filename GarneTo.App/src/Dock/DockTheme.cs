/*
 * Holds two fixed colour palettes, one light and one dark, for the dock and its tooltips. Current
 * picks between them by reading the user's SystemUsesLightTheme registry value each time it is
 * called.
 */
using System.Windows.Media;
using Microsoft.Win32;

namespace GarneTo.App.Dock;

/// <summary>
/// Light/dark colours for the GarneTo surfaces. Follows the OS app theme.
/// </summary>
internal sealed record DockTheme(
    uint GlassTint,
    Color Rim,
    Color Shadow,
    Color Separator,
    Color TooltipFill,
    Color TooltipText,
    Color Indicator)
{
    /// <summary>Light theme: pale-grey acrylic.</summary>
    public static readonly DockTheme Light = new(
        GlassTint: 0x8CF6_F6F8u,
        Rim: Color.FromArgb(0x8C, 0xFF, 0xFF, 0xFF),
        Shadow: Color.FromArgb(0x2E, 0x00, 0x00, 0x00),
        Separator: Color.FromArgb(0x40, 0x00, 0x00, 0x00),
        TooltipFill: Color.FromArgb(0xF0, 0xF4, 0xF4, 0xF6),
        TooltipText: Color.FromRgb(0x1C, 0x1C, 0x1E),
        Indicator: Color.FromArgb(0xCC, 0x1C, 0x1C, 0x1E));

    /// <summary>Dark theme: graphite acrylic.</summary>
    public static readonly DockTheme Dark = new(
        GlassTint: 0x8C1E_1E22u,
        Rim: Color.FromArgb(0x38, 0xFF, 0xFF, 0xFF),
        Shadow: Color.FromArgb(0x59, 0x00, 0x00, 0x00),
        Separator: Color.FromArgb(0x4D, 0xFF, 0xFF, 0xFF),
        TooltipFill: Color.FromArgb(0xF0, 0x2C, 0x2C, 0x30),
        TooltipText: Color.FromRgb(0xF2, 0xF2, 0xF7),
        Indicator: Color.FromArgb(0xE6, 0xFF, 0xFF, 0xFF));

    /// <summary>The theme the OS asks for right now.</summary>
    public static DockTheme Current()
    {
        // OpenSubKey opens the key read-only and returns null if it does not exist; the using
        // disposes the handle.
        using var personalize = Registry.CurrentUser.OpenSubKey(
            @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
        // Any case other than an int value falls back to light: a missing key, a missing value, or
        // another data type. For an int, 0 selects dark and any non-zero value selects light.
        var light = personalize?.GetValue("SystemUsesLightTheme") is int v ? v != 0 : true;
        // Returns one of the two shared static instances; a theme change is only seen on the next
        // call.
        return light ? Light : Dark;
    }
}
