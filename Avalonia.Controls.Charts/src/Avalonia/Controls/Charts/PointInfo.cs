namespace Avalonia.Controls.Charts;

/// <summary>
/// A point grouped into one pixel cell: the first point of the cell keeps its position and data,
/// and SeriesIndex counts the points that fell into the cell.
/// </summary>
public struct PointInfo
{
    public int Index { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    /// <summary>Gets or sets the category of the point.</summary>
    public object? Item { get; set; }
    public double Value { get; set; }
    /// <summary>Gets or sets the data item of the point.</summary>
    public object? Series { get; set; }
    public int SeriesIndex { get; set; }
}
