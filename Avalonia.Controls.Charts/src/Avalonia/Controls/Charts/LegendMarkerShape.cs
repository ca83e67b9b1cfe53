namespace Avalonia.Controls.Charts;

/// <summary>
/// The marker drawn beside a legend entry.
/// </summary>
public enum LegendMarkerShape
{
    Rectangle,
    Circle,
    Line,
    Band,
    Candlestick,
    Ohlc,
    PointAndFigure,
    Radar
}
