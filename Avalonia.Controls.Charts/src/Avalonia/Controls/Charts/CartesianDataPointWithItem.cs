namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a data point with a reference to the original data item.
/// </summary>
/// <param name="Category">The category of the data point.</param>
/// <param name="Value">The numeric value of the data point.</param>
/// <param name="DataItem">Reference to the original data item for path resolution.</param>
public readonly record struct CartesianDataPointWithItem(object? Category, double Value, object? DataItem);
