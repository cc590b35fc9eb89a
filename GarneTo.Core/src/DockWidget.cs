using System.Text.Json.Serialization;

namespace GarneTo.Core;

/// <summary>
/// A sized, configurable widget cell in the dock.
/// </summary>
public sealed class DockWidget
{
    /// <summary>
    /// A fresh id per instance; a loaded widget takes the id from the file instead.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public int Span { get; set; } = 1;
    public WidgetKind Kind { get; set; }
    public WidgetSettings Settings { get; set; } = new();

    /// <summary>The widest a widget of this kind may be stretched.</summary>
    public int MaxSpan => Kind switch
    {
        WidgetKind.Battery or WidgetKind.Network or WidgetKind.ClaudeUsage => 2,
        WidgetKind.Timer or WidgetKind.Pomodoro => 3,
        _ => 4,
    };

    /// <summary>The span a new widget asks for — the calendar's date pill is a single slot, but
    /// its agenda form reads as a panel and wants the room.</summary>
    public static int DefaultSpan(WidgetKind kind, string style) => kind switch
    {
        WidgetKind.Calendar => style == "agenda" ? 3 : style == "date" ? 1 : 2,
        WidgetKind.Weather => style == "forecast" ? 3 : 2,
        WidgetKind.Music or WidgetKind.Pomodoro or WidgetKind.Note or WidgetKind.Todo => 2,
        WidgetKind.Water or WidgetKind.Screenshots or WidgetKind.Files => 3,
        _ => 1,
    };

    /// <summary>
    /// Builds a widget with its kind's defaults, an optional style override, and a span capped by
    /// MaxSpan.
    /// </summary>
    public static DockWidget Create(WidgetKind kind, string name, string? style = null)
    {
        var settings = WidgetSettings.Defaults(kind);
        if (style is not null) settings.Style = style;
        // A throwaway instance supplies MaxSpan for the kind; e.g. a Timer asks for 1 and stays 1,
        // while a forecast Weather asks for 3 and gets 3 (cap 4).
        return new DockWidget { Kind = kind, Name = name, Settings = settings, Span = Math.Min(DefaultSpan(kind, settings.Style!), new DockWidget { Kind = kind }.MaxSpan) };
    }

    /// <summary>
    /// Any requested width is clamped into 1..MaxSpan, so 0 or negatives become 1.
    /// </summary>
    public void SetSpan(int span) => Span = Math.Clamp(span, 1, MaxSpan);
}
