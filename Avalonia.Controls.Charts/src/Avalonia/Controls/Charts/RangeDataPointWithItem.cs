namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a range data point with a reference to the original data item.
/// </summary>
/// <param name="Category">The category of the data point.</param>
/// <param name="Low">The low value of the range.</param>
/// <param name="High">The high value of the range.</param>
/// <param name="DataItem">Reference to the original data item for path resolution.</param>
public readonly record struct RangeDataPointWithItem(object? Category, double Low, double High, object? DataItem);
