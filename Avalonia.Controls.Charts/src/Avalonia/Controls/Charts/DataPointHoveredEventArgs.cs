using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Event args describing a data point hover transition. <see cref="DataPointIndex"/> is <c>-1</c>
/// when the pointer leaves all data points of the raising chart.
/// </summary>
public sealed class DataPointHoveredEventArgs(object source, int dataPointIndex) : EventArgs
{
    /// <summary>The chart that raised the event.</summary>
    public object Source { get; } = source;

    /// <summary>Index of the hovered data point, or <c>-1</c> if none.</summary>
    public int DataPointIndex { get; } = dataPointIndex;
}
