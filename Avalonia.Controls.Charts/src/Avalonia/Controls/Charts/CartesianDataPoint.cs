namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a single data point in a Cartesian series with a category and value.
/// </summary>
/// <param name="Category">The category of the data point.</param>
/// <param name="Value">The numeric value of the data point.</param>
public readonly record struct CartesianDataPoint(object? Category, double Value)
{
    /// <summary>
    /// Implicitly converts a tuple to a <see cref="CartesianDataPoint"/>.
    /// </summary>
    /// <param name="point">The tuple to convert.</param>
    /// <returns>A new <see cref="CartesianDataPoint"/> instance.</returns>
    public static implicit operator CartesianDataPoint((object? Category, double Value) point)
        => new(point.Category, point.Value);
}
