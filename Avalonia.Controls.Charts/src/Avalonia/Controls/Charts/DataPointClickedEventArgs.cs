using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Provides data for a click on a data point.
/// </summary>
public sealed class DataPointClickedEventArgs(DataPointHitRegion region) : EventArgs
{
    public DataPointHitRegion Region { get; } = region;
    public ChartSeries? Series => Region.Source as ChartSeries;
    public int DataPointIndex => Region.DataPointIndex;
}
