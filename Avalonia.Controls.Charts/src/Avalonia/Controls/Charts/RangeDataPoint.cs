namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a range data point with low and high values for a category.
/// </summary>
/// <param name="Category">The category of the data point.</param>
/// <param name="Low">The low value of the range.</param>
/// <param name="High">The high value of the range.</param>
public readonly record struct RangeDataPoint(object? Category, double Low, double High);
