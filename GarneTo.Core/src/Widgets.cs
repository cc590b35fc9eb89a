/*
 * One flat settings bag serves every widget kind, so each kind reads only the fields it needs and
 * leaves the rest at their defaults. Defaults picks starting values by kind. DockWidget.Create
 * then replaces Style when one is passed and sizes the widget from the resulting Style; for
 * example, Calendar's "dateAndNext" matches neither "agenda" nor "date", so it gets span 2.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarneTo.Core;
public sealed class WidgetSettings
{
    /// <summary>Battery: show the remaining percentage.</summary>
    public bool ShowsPercentage { get; set; } = true;
    /// <summary>Now-playing: whether to show album art.</summary>
    public bool ShowsArtwork { get; set; } = true;
    /// <summary>Timer presets, in minutes.</summary>
    public List<int> PresetMinutes { get; set; } = new();
    public int FocusMinutes { get; set; } = 25;
    public int ShortBreakMinutes { get; set; } = 5;
    public int LongBreakMinutes { get; set; } = 15;
    public int CyclesBeforeLongBreak { get; set; } = 4;
    public string Text { get; set; } = ""; public string? ColorHex { get; set; }
    public string? Style { get; set; }
    public bool ShowsCpu { get; set; } = true;
    public bool ShowsMemory { get; set; } = true;
    public bool ShowsSeconds { get; set; }
    public bool IsAnalog { get; set; }
    public string? TimeZoneId { get; set; }
    public string? TintHex { get; set; }
    public string? CityName { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public bool Fahrenheit { get; set; }
    public string Scope { get; set; } = "day";
    public DateTimeOffset? Target { get; set; }
    public int WaterGoalMl { get; set; } = 2000;
    public int GlassMl { get; set; } = 250;
    public int WaterDrunkMl { get; set; }
    public string? WaterDay { get; set; }
    public string ClaudeScope { get; set; } = "block";
    public long? TokenBudget { get; set; }
    public List<TodoItem> Todos { get; set; } = new();
    public string? FolderPath { get; set; }

    /// <summary>
    /// Each call builds a new instance, so widgets never share a settings object or its lists.
    /// Kinds not listed get plain property defaults, leaving Style null. The Countdown target is
    /// one day after the moment of the call.
    /// </summary>
    public static WidgetSettings Defaults(WidgetKind kind) => kind switch
    {
        WidgetKind.Calendar => new() { Style = "dateAndNext" },
        WidgetKind.Battery => new() { Style = "status" },
        WidgetKind.Timer => new() { TintHex = "#FF9F0A", PresetMinutes = [5, 10, 15, 25, 45] },
        WidgetKind.Note => new() { ColorHex = "#FBBF24" },
        WidgetKind.Weather => new() { Style = "current" }, WidgetKind.Activity => new() { Style = "bars" },
        WidgetKind.Countdown => new() { Target = DateTimeOffset.Now.AddDays(1) }, _ => new(),
    };
}
public sealed class TodoItem { public string Text { get; set; } = ""; public bool Done { get; set; } }
