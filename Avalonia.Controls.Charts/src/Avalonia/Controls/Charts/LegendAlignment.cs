namespace Avalonia.Controls.Charts;

/// <summary>
/// How legend entries are aligned along the legend's edge.
/// </summary>
public enum LegendAlignment
{
    Near,
    Center,
    Far
}
