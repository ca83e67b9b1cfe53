using System.Collections.Generic;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a statistical box plot series that visualizes five-number summaries
/// with quartile boxes, median lines, and min/max whiskers.
/// </summary>
public class BoxPlotSeries : CartesianSeries
{
    /// <summary>
    /// Cached box-plot datum readers, one per bound path.
    /// </summary>
    private readonly CachedPathReader _minReader = new();
    private readonly CachedPathReader _q1Reader = new();
    private readonly CachedPathReader _medianReader = new();
    private readonly CachedPathReader _q3Reader = new();
    private readonly CachedPathReader _maxReader = new();
    /// <summary>
    /// The five path properties are read independently, and each one is backed by its own cached
    /// reader above.
    /// </summary>
    public static readonly StyledProperty<string?> MinPathProperty =
        AvaloniaProperty.Register<BoxPlotSeries, string?>(nameof(MinPath));

    public static readonly StyledProperty<string?> Q1PathProperty =
        AvaloniaProperty.Register<BoxPlotSeries, string?>(nameof(Q1Path));

    public static readonly StyledProperty<string?> MedianPathProperty =
        AvaloniaProperty.Register<BoxPlotSeries, string?>(nameof(MedianPath));

    public static readonly StyledProperty<string?> Q3PathProperty =
        AvaloniaProperty.Register<BoxPlotSeries, string?>(nameof(Q3Path));

    public static readonly StyledProperty<string?> MaxPathProperty =
        AvaloniaProperty.Register<BoxPlotSeries, string?>(nameof(MaxPath));

    /// <summary>
    /// BoxWidth is the box's fraction of the space available to one category. With the default of
    /// 0.6, a 100 px slot gives a 60 px box.
    /// </summary>
    public static readonly StyledProperty<double> BoxWidthProperty =
        AvaloniaProperty.Register<BoxPlotSeries, double>(nameof(BoxWidth), 0.6);

    public static readonly StyledProperty<IBrush?> MedianStrokeProperty =
        AvaloniaProperty.Register<BoxPlotSeries, IBrush?>(nameof(MedianStroke));

    public static readonly StyledProperty<double> WhiskerThicknessProperty =
        AvaloniaProperty.Register<BoxPlotSeries, double>(nameof(WhiskerThickness), 1.0);

    static BoxPlotSeries()
    {
        // Changing any of these properties invalidates the rendered visual.
        AffectsRender<BoxPlotSeries>(
            MinPathProperty, Q1PathProperty, MedianPathProperty,
            Q3PathProperty, MaxPathProperty, BoxWidthProperty);
    }

    /// <summary>
    /// Gets or sets the binding path for the minimum value (lower whisker).
    /// </summary>
    public string? MinPath
    {
        get => GetValue(MinPathProperty);
        set => SetValue(MinPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the binding path for the first quartile value.
    /// </summary>
    public string? Q1Path
    {
        get => GetValue(Q1PathProperty);
        set => SetValue(Q1PathProperty, value);
    }

    /// <summary>
    /// Gets or sets the binding path for the median value.
    /// </summary>
    public string? MedianPath
    {
        get => GetValue(MedianPathProperty);
        set => SetValue(MedianPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the binding path for the third quartile value.
    /// </summary>
    public string? Q3Path
    {
        get => GetValue(Q3PathProperty);
        set => SetValue(Q3PathProperty, value);
    }

    /// <summary>
    /// Gets or sets the binding path for the maximum value (upper whisker).
    /// </summary>
    public string? MaxPath
    {
        get => GetValue(MaxPathProperty);
        set => SetValue(MaxPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of the quartile boxes (0-1, relative to available space).
    /// </summary>
    public double BoxWidth
    {
        get => GetValue(BoxWidthProperty);
        set => SetValue(BoxWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke brush for the median line.
    /// </summary>
    public IBrush? MedianStroke
    {
        get => GetValue(MedianStrokeProperty);
        set => SetValue(MedianStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness of the whisker lines.
    /// </summary>
    public double WhiskerThickness
    {
        get => GetValue(WhiskerThicknessProperty);
        set => SetValue(WhiskerThicknessProperty, value);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // The base class handles the change first, before the early returns below can skip
        // anything.
        base.OnPropertyChanged(change);

        // Each path change clears only its own reader's cache, so nothing cached for the old path
        // is reused while the other four readers keep theirs. Only one property changes per call,
        // so returning after the first match is enough.
        if (change.Property == MinPathProperty) { _minReader.ClearCache(); return; }
        if (change.Property == Q1PathProperty) { _q1Reader.ClearCache(); return; }
        if (change.Property == MedianPathProperty) { _medianReader.ClearCache(); return; }
        if (change.Property == Q3PathProperty) { _q3Reader.ClearCache(); return; }
        if (change.Property == MaxPathProperty) { _maxReader.ClearCache(); return; }
    }

    /// <summary>
    /// Gets the typed box-plot data points for rendering, legend, hit testing and
    /// tooltips. Avoids the lossy collapse to a single (category, median) value used
    /// by <see cref="CartesianSeries.GetDataPoints"/> for generic pipelines.
    /// </summary>
    public IEnumerable<BoxPlotDataPoint> GetBoxPlotDataPoints()
    {
        // A null ItemsSource gives an empty sequence rather than an exception.
        if (ItemsSource == null)
        {
            yield break;
        }

        foreach (var dataItem in ItemsSource)
        {
            // Every item yields a point, including items whose values could not be read. Those
            // points carry NaN, and callers must filter them with HasFiniteValues.
            ReadBoxValues(dataItem, out var min, out var q1, out var median, out var q3, out var max);
            yield return new BoxPlotDataPoint
            {
                Category = GetCategory(dataItem),
                Min = min,
                Q1 = q1,
                Median = median,
                Q3 = q3,
                Max = max,
                DataItem = dataItem
            };
        }
    }

    /// <summary>
    /// Extracts the five-number summary. Each value is read independently from its
    /// configured path, falling back to NaN.
    /// </summary>
    internal void ReadBoxValues(
        object? dataItem,
        out double min, out double q1, out double median, out double q3, out double max)
    {
        // Each component falls back to NaN on its own, so an unset or unreadable path blanks only
        // that value and leaves the other four intact.
        min = _minReader.ReadDouble(dataItem, MinPath, double.NaN);
        q1 = _q1Reader.ReadDouble(dataItem, Q1Path, double.NaN);
        median = _medianReader.ReadDouble(dataItem, MedianPath, double.NaN);
        q3 = _q3Reader.ReadDouble(dataItem, Q3Path, double.NaN);
        max = _maxReader.ReadDouble(dataItem, MaxPath, double.NaN);
    }

    /// <summary>
    /// This takes the same paths and the same NaN fallback as ReadBoxValues, but hands back the
    /// readers instead of plain doubles.
    /// </summary>
    internal void ReadBoxScaledValues(
        object? dataItem,
        out ValueReader min, out ValueReader q1, out ValueReader median, out ValueReader q3, out ValueReader max)
    {
        min = _minReader.GetReader(dataItem, MinPath, double.NaN);
        q1 = _q1Reader.GetReader(dataItem, Q1Path, double.NaN);
        median = _medianReader.GetReader(dataItem, MedianPath, double.NaN);
        q3 = _q3Reader.GetReader(dataItem, Q3Path, double.NaN);
        max = _maxReader.GetReader(dataItem, MaxPath, double.NaN);
    }

    /// <summary>
    /// Gets data points for box plot series using the Median value.
    /// This is a compatibility method - use GetBoxPlotDataPoints() for full box plot data.
    /// </summary>
    public override IEnumerable<CartesianDataPoint> GetDataPoints()
    {
        // This is a lazy iterator, so each enumeration walks ItemsSource again and rereads all
        // five values for every item.
        foreach (var boxPoint in GetBoxPlotDataPoints())
        {
            // The median is passed as the fallback, so the generic single-value pipeline sees one
            // number per box.
            yield return new CartesianDataPoint(boxPoint.Category, ExtractValueOrFallback(boxPoint.DataItem, boxPoint.Median));
        }
    }

    /// <summary>
    /// Gets data points with item references using the Median value.
    /// This is a compatibility method - use GetBoxPlotDataPoints() for full box plot data.
    /// </summary>
    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var boxPoint in GetBoxPlotDataPoints())
        {
            yield return new CartesianDataPointWithItem(boxPoint.Category, ExtractValueOrFallback(boxPoint.DataItem, boxPoint.Median), boxPoint.DataItem);
        }
    }
}

/// <summary>
/// Represents a box plot data point with five-number summary.
/// </summary>
public struct BoxPlotDataPoint
{
    /// <summary>
    /// Gets or sets the category for this data point.
    /// </summary>
    public object? Category { get; set; }

    /// <summary>
    /// Gets or sets the minimum value (lower whisker).
    /// </summary>
    public double Min { get; set; }

    /// <summary>
    /// Gets or sets the first quartile value.
    /// </summary>
    public double Q1 { get; set; }

    /// <summary>
    /// Gets or sets the median value.
    /// </summary>
    public double Median { get; set; }

    /// <summary>
    /// Gets or sets the third quartile value.
    /// </summary>
    public double Q3 { get; set; }

    /// <summary>
    /// Gets or sets the maximum value (upper whisker).
    /// </summary>
    public double Max { get; set; }

    /// <summary>
    /// Gets or sets a reference to the original data item.
    /// </summary>
    public object? DataItem { get; set; }

    /// <summary>
    /// Returns true when every five-number-summary component is a finite value.
    /// A NaN or infinite component means the bound path did not produce a number
    /// for this datum, so the box plot cannot be geometrically constructed and
    /// callers must skip the point instead.
    /// </summary>
    public bool HasFiniteValues =>
        double.IsFinite(Min) &&
        double.IsFinite(Q1) &&
        double.IsFinite(Median) &&
        double.IsFinite(Q3) &&
        double.IsFinite(Max);
}
