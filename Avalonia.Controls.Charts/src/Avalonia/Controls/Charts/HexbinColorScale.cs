namespace Avalonia.Controls.Charts;

/// <summary>
/// The colour ramp of a hexbin chart.
/// </summary>
public enum HexbinColorScale
{
    Blues,
    Greens,
    Oranges,
    Purples,
    Heat
}
