namespace GarneTo.Core.Icons;

/// <summary>
/// Maps a <see cref="WidgetKind"/> to its style-file key (and from there to the
/// <c>@​key-bg</c> / <c>@​key-fg</c> slots). Kept in sync with
/// <c>wwwroot/pages/editor/widget-views/index.js</c>'s <c>KIND_STYLE</c>; like the
/// <c>SceneKind</c> mapping, a new widget falls back to its own name until one is
/// added here.
/// </summary>
public static class WidgetKinds
{
    public static string StyleKey(this WidgetKind kind) => kind switch
    {
        WidgetKind.Music        => "music",
        WidgetKind.Calendar     => "calendar",
        WidgetKind.Battery      => "battery",
        WidgetKind.Clock        => "clock",
        WidgetKind.Timer        => "timer",
        WidgetKind.Pomodoro     => "pomodoro",
        WidgetKind.Weather      => "weather",
        WidgetKind.Note         => "note",
        WidgetKind.Activity     => "activity",
        WidgetKind.TimeProgress => "timeProgress",
        WidgetKind.Countdown    => "countdown",
        WidgetKind.Network      => "network",
        WidgetKind.Water        => "water",
        WidgetKind.Screenshots  => "screenshots",
        WidgetKind.Files        => "files",
        WidgetKind.ClaudeUsage  => "claudeUsage",
        WidgetKind.Todo         => "reminders",
        _                       => kind.ToString(),
    };
}
