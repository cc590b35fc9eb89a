namespace GarneTo.Core;

/// <summary>Every kind of point-card widget the dock can hold. New kinds only ever get
/// APPENDED, so the declaration order stays stable.</summary>
public enum WidgetKind
{
    Music,
    Calendar,
    Battery,
    Clock,
    Timer,
    Pomodoro,
    Weather,
    Note,
    Activity,
    TimeProgress,
    Countdown,
    Network,
    Water,
    Screenshots,
    Files,
    ClaudeUsage,
    /// <summary>
    /// New kinds go after this line, so the earlier members keep their positions. Each new kind
    /// needs an arm in StyleKey, or it falls back to its capitalized name.
    /// </summary>
    Todo,
}
