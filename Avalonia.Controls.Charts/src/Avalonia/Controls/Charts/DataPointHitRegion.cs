using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// The area a data point covers on screen, recorded while rendering and read by hit-testing,
/// tooltips, highlighting and selection.
/// </summary>
public readonly struct DataPointHitRegion
{
    public DataPointHitRegion(Rect bounds, object? series, int dataPointIndex, object? tooltip, double value, object? dataItem = null, Geometry? geometry = null)
    {
        Bounds = bounds;
        Source = series;
        DataPointIndex = dataPointIndex;
        Category = tooltip;
        Value = value;
        DataItem = dataItem;
        Geometry = geometry;
    }

    public Rect Bounds { get; }

    /// <summary>Gets the series, chart or indicator that drew the point.</summary>
    public object? Source { get; }

    /// <summary>Gets the source when it supports selection.</summary>
    public ISelectableChart? Selectable => Source as ISelectableChart;

    public int DataPointIndex { get; }
    public object? Category { get; }
    public double Value { get; }
    public object? DataItem { get; }

    /// <summary>Gets the exact shape of the point, when it is not its bounds.</summary>
    public Geometry? Geometry { get; }

    /// <summary>
    /// A region with a geometry contains only the points inside that shape.
    /// </summary>
    public bool Contains(Point point) =>
        Bounds.Contains(point) && (Geometry == null || Geometry.FillContains(point));
}
