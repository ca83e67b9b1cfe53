namespace Avalonia.Controls.Charts;

/// <summary>
/// Where a chart places its legend.
/// </summary>
public enum LegendPosition
{
    Top,
    Bottom,
    Left,
    Right,
    Floating
}
