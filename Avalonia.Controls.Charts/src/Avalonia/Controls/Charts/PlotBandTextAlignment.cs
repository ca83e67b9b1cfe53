namespace Avalonia.Controls.Charts;

/// <summary>
/// Where a plot band's text sits along the band.
/// </summary>
public enum PlotBandTextAlignment
{
    Start,
    Center,
    End
}
