namespace GarneTo.Core;

/// <summary>
/// The dock's visual measurements.
/// </summary>
public sealed record DockMetrics(
    double IconSize = 52,
    double MagnifiedIconSize = 80,
    double IconSpacing = 8,
    double BarPadding = 9,
    double SeparatorWidth = 13)
{
    /// <summary>
    /// BottomSpace and IndicatorSize sit outside the constructor, so override them through an
    /// initializer or a with expression.
    /// </summary>
    public static readonly DockMetrics Default = new();

    /// <summary>Floating air between the screen edge and the dock's base.</summary>
    public double BottomSpace { get; init; } = 6;
    /// <summary>Running-indicator dot size.</summary>
    public double IndicatorSize { get; init; } = 3;
}
