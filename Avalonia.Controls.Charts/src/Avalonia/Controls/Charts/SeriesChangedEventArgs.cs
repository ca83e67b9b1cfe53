using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Event arguments for series-related events such as visibility changes.
/// </summary>
public sealed class SeriesChangedEventArgs : EventArgs
{
    /// <summary>
    /// Gets the series that changed.
    /// </summary>
    public CartesianSeries Series { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SeriesChangedEventArgs"/> class.
    /// </summary>
    /// <param name="series">The series that changed.</param>
    public SeriesChangedEventArgs(CartesianSeries series)
    {
        Series = series;
    }
}
