using System.Text.Json.Serialization;

namespace GarneTo.Core;

/// <summary>All user visible bar appearance and behavior settings.</summary>
public sealed class DockStyle
{
    /// <summary>
    /// Bounds for the user's preference; Metrics clamps to them, while a screen grant may still go
    /// lower, down to DockFit.MinimumIconSize.
    /// </summary>
    public const double MinIconSize = 32;
    public const double MaxIconSize = 96;
    public const double DefaultIconSize = 52;
    public string ThemeId { get; set; } = BarThemes.DefaultId;

    /// <summary>
    /// What the user has done to each theme, keyed by the theme's id. A
    /// theme's own icon size, shape and colours stay where the theme says
    /// they are — picking one is picking a set of colours, and the
    /// treatment a theme was drawn with comes with it. What lands here
    /// overrides that, once per theme.
    /// </summary>
    public Dictionary<string, ThemeCustomization> ThemeCustomizations { get; set; } = [];
    public double IconSize { get; set; } = DefaultIconSize;
    public IconShape IconShape { get; set; } = IconShape.Plates;
    public HoverEffect HoverEffect { get; set; } = HoverEffect.Scale;
    /// <summary>
    /// Clamped in Metrics to MinHoverScale..MaxHoverScale, so a stored value outside it has no
    /// effect beyond the bound.
    /// </summary>
    public double HoverScale { get; set; } = 1.1;
    public bool IndicatorFollowsWorkspace { get; set; } = true;
    public bool ShowsRunningApps { get; set; } = true;
    public bool ShowsSystemStatus { get; set; } = true;
    public bool ShowsTrayIcons { get; set; } = true;
    public bool ShowsLauncher { get; set; } = true;
    public bool LauncherOpensWindowsStart { get; set; } = true;
    public bool KeepsWindowsOff { get; set; } = true;
    public double RevealDelay { get; set; } = 0.5;
    public bool ShowsPreviews { get; set; } = true;
    public double PreviewDelay { get; set; } = 0.4;

    /// <summary>
    /// Defaults to the enum's first member.
    /// </summary>
    public DockEdge Position { get; set; }

    // Whether the bar runs along a vertical side of the screen rather than along
    // the top or the bottom — which is the one question every component asks
    // before it can position itself, and is not something a user ever picks
    // (Position is the setting; this is what follows from it).
    [JsonIgnore]
    public bool IsVertical => Position is DockEdge.Left or DockEdge.Right;

    [JsonIgnore]
    public bool IsTop => Position == DockEdge.Top;

    /// <summary>
    /// The extra distance between the screen edge and the bar, for the pet's
    /// feet and anything else that stands on the dock. <c>null</c> keeps the
    /// old margin; there is no setting for it yet, it travels in the preferences
    /// file.
    /// </summary>
    public double? BottomSpace { get; set; }

    public LaunchAnimation LaunchAnimation { get; set; }

    /// <summary>
    /// The style of the arrows drawn on the dock: the softly bouncing triangle of
    /// a Mac, or a dot pinned just outside the glass — the indication everybody
    /// learns as "running" here, launched apps or the open workspace.
    /// </summary>
    public IndicatorStyle Indicator { get; set; }

    /// <summary>
    /// The colour the dot is drawn in, as a hex string — empty keeps the theme's
    /// own indicator colour.
    /// </summary>
    public string IndicatorColorHex { get; set; }

    /// <summary>
    /// Whether the dock adds the switcher between the apps and what follows them.
    /// Off, <see cref="IndicatorFollowsWorkspace"/> has nothing of its own to mark,
    /// so the dot falls back on the applications — which is what it did before the
    /// two could be told apart.
    /// </summary>
    public bool ShowsWorkspaceSwitcher { get; set; }

    /// <summary>
    /// Hide the dock off-screen whenever the foregound window overlaps it, so
    /// that a window in the foreground is allowed to cover the dock without it
    /// being interactable.
    /// </summary>
    public bool AutoHide { get; set; } = false;

    /// <summary>
    /// Whether the bar is put along every display rather than only the primary:
    /// each display gets its own at the same edge and size, showing its own
    /// display's apps and system status while the workspace switcher stays one
    /// thing. An application stays on the bar of the display it was launched on,
    /// and what closed is removed from it.
    /// </summary>
    public bool OnEveryDisplay { get; set; } = false;

    /// <summary>
    /// Preview a running app only once it has more than one open window — the
    /// common case for an app with a single window gains nothing from the click
    /// and its preview, while an app with several spends a click to get a
    /// picture of every one of them. Off, every running app is clickable.
    /// </summary>
    public bool PreviewsOnlyWithSeveralWindows { get; set; } = false;

    /// <summary>
    /// Retract the dock while something is running full screen. The kernel is
    /// observed, never asked: hiding the bar changes nothing about the process.
    /// </summary>
    public bool SavesEnergy { get; set; } = false;

    /// <summary>
    /// GetValueOrDefault yields null for a theme never customized, so Customized has to take null.
    /// </summary>
    public BarTheme EffectiveTheme() =>
        BarThemes.Customized(BarThemes.Named(ThemeId),
            ThemeCustomizations.GetValueOrDefault(ThemeId));

    /// <summary>
    /// Where a theme's customization lives, made on first use. The settings
    /// panel writes through this, so the entry exists before anything is
    /// changed and the preferences file shows which themes anyone has touched.
    /// </summary>
    public ThemeCustomization CustomizationFor(string themeId)
    {
        // Creates and stores the entry on first access, so every later call for the same id hands
        // back the same object.
        if (!ThemeCustomizations.TryGetValue(themeId, out var customization))
            ThemeCustomizations[themeId] = customization = new ThemeCustomization();
        return customization;
    }

    /// <summary>
    /// The icon size the bar actually draws with. A screen can only grant the bar
    /// <paramref name="fitIconSize"/>, and the whole bar — icons, labels, status —
    /// is drawn at that one size: the labels and the pet were fitted to <c>Metrics</c>
    /// in the moment between icons being fitted and the bar being granted, so an icon
    /// that gives up any size of its own leaves the two pointing at different bars.
    /// Where the screen grants at least the preference, the preference is what is
    /// used, so nothing changes where there is room.
    /// </summary>
    public DockMetrics Metrics(double? fitIconSize = null)
    {
        // Rounded after clamping, so a stored 52.4 draws as 52 and anything out of bounds becomes
        // 32 or 96.
        var raw = Math.Round(Math.Clamp(IconSize, MinIconSize, MaxIconSize));
        // The grant is floored at the smallest icon worth drawing (DockFit.MinimumIconSize)
        // rather than at 1: a screen that indulges the width→size loop can return a grant
        // of 1–3, and Math.Round(1.49) would hand an icon size of 1 to the whole dock.
        var iconSize = fitIconSize is { } fit && fit < raw ? Math.Round(Math.Max(fit, DockFit.MinimumIconSize)) : raw;
        return new DockMetrics(
            iconSize,
            HoverEffect switch
            {
                HoverEffect.Scale => Math.Round(iconSize * Math.Clamp(HoverScale, MinHoverScale, MaxHoverScale)),
                HoverEffect.Magnify => Math.Min(Math.Round(iconSize * 1.6), 128),
                _ => iconSize,
            },
            Math.Max(Math.Round(iconSize * 0.0625), 3),
            Math.Round(iconSize * 0.14),
            Math.Round(iconSize * 0.25))
        {
            // Unset keeps the old margin; clamped here so a value crafted by hand
            // cannot float the bar off the screen or fold it into itself.
            BottomSpace = Math.Clamp(BottomSpace ?? Math.Round(iconSize * 0.0625), 0, MaxBottomSpace),
            // The same formula and floor as the third constructor argument.
            IndicatorSize = Math.Max(Math.Round(iconSize * 0.0625), 3),
        };
    }

    /// <summary>Past this the dock is all bar and no dock.</summary>
    public const double MaxBottomSpace = 24;
    public const double MinHoverScale = 1.0, MaxHoverScale = 1.5;
}
