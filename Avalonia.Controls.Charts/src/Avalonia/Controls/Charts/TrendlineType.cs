namespace Avalonia.Controls.Charts;

/// <summary>
/// The regression a trendline fits.
/// </summary>
public enum TrendlineType
{
    Linear,
    Exponential,
    Logarithmic,
    Polynomial,
    Power,
    MovingAverage
}
