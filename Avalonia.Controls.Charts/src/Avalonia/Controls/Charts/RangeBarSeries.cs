using System.Collections.Generic;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A Cartesian range bar series for rendering Low/High intervals in each category.
/// </summary>
/// <remarks>
/// Range bars are useful for task schedules, timelines, and other interval data.
/// Each category can appear multiple times so the same series can show overlaps or gaps over time.
/// </remarks>
public class RangeBarSeries : CartesianSeries
{
    private readonly CachedPathReader lowPropertyAccessor = new();
    private readonly CachedPathReader highPropertyAccessor = new();

    /// <summary>
    /// Defines the <see cref="LowPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> LowPathProperty =
        AvaloniaProperty.Register<RangeBarSeries, string?>(nameof(LowPath));

    /// <summary>
    /// Defines the <see cref="HighPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> HighPathProperty =
        AvaloniaProperty.Register<RangeBarSeries, string?>(nameof(HighPath));

    /// <summary>
    /// Defines the <see cref="BarWidth"/> property.
    /// </summary>
    public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<RangeBarSeries, double>(nameof(BarWidth), defaultValue: 0.7);

    /// <summary>
    /// Defines the <see cref="BarCornerRadius"/> property.
    /// </summary>
    public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
        AvaloniaProperty.Register<RangeBarSeries, CornerRadius>(nameof(BarCornerRadius), defaultValue: new CornerRadius(2));

    private readonly List<RangeDataPointWithItem> rangeRenderCache = [];

    static RangeBarSeries()
    {
        AffectsRender<RangeBarSeries>(LowPathProperty, HighPathProperty, BarWidthProperty, BarCornerRadiusProperty);
    }

    /// <summary>
    /// Gets or sets the property path for the low endpoint of each interval.
    /// </summary>
    public string? LowPath
    {
        get => GetValue(LowPathProperty);
        set => SetValue(LowPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for the high endpoint of each interval.
    /// </summary>
    public string? HighPath
    {
        get => GetValue(HighPathProperty);
        set => SetValue(HighPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of each range bar as a percentage of category width.
    /// </summary>
    public double BarWidth
    {
        get => GetValue(BarWidthProperty);
        set => SetValue(BarWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the corner radius for rendered range bars.
    /// </summary>
    public CornerRadius BarCornerRadius
    {
        get => GetValue(BarCornerRadiusProperty);
        set => SetValue(BarCornerRadiusProperty, value);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // The base handler runs first here, unlike PolarLineSeries, which clears its caches before
        // calling base.
        base.OnPropertyChanged(change);

        if (change.Property == LowPathProperty)
        {
            lowPropertyAccessor.ClearCache();
        }
        else if (change.Property == HighPathProperty)
        {
            highPropertyAccessor.ClearCache();
        }
    }

    /// <summary>
    /// Gets the range data points as an enumerable range (Low, High).
    /// </summary>
    public IEnumerable<RangeDataPoint> GetRangeDataPoints()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            var category = GetCategory(item);
            GetRangeValues(item, out var low, out var high);
            yield return new RangeDataPoint(category, low, high);
        }
    }

    /// <summary>
    /// Gets the range data points with their original items (Low, High) tuples.
    /// </summary>
    public IEnumerable<RangeDataPointWithItem> GetRangeDataPointsWithItems()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            var category = GetCategory(item);
            GetRangeValues(item, out var low, out var high);
            yield return new RangeDataPointWithItem(category, low, high, item);
        }
    }

    /// <summary>
    /// Gets the low and high values of an item using cached path readers.
    /// </summary>
    internal void GetRangeValues(object item, out double low, out double high)
    {
        // A missing low or high value becomes NaN, not 0, so such an interval can be told apart
        // from a real zero endpoint.
        low = lowPropertyAccessor.ReadDouble(item, LowPath, double.NaN);
        high = highPropertyAccessor.ReadDouble(item, HighPath, double.NaN);
    }

    /// <summary>
    /// This hands out the cached readers themselves so a caller can read many items without
    /// resolving the path again for each one.
    /// </summary>
    internal void GetRangeCoordinates(object item, out ValueReader low, out ValueReader high)
    {
        low = lowPropertyAccessor.GetReader(item, LowPath, double.NaN);
        high = highPropertyAccessor.GetReader(item, HighPath, double.NaN);
    }

    /// <inheritdoc />
    public override IEnumerable<CartesianDataPoint> GetDataPoints()
    {
        // Use the midpoint between low and high as the fallback value
        foreach (var (category, low, high, item) in GetRangeDataPointsWithItems())
        {
            // The fallback is the interval midpoint. For example, low 2 and high 8 give 5. If
            // either end is NaN the midpoint is NaN too.
            yield return new CartesianDataPoint(
                category,
                ExtractValueOrFallback(item, (low + high) / 2.0));
        }
    }

    /// <inheritdoc />
    public override IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        foreach (var (category, low, high, item) in GetRangeDataPointsWithItems())
        {
            yield return new CartesianDataPointWithItem(category, ExtractValueOrFallback(item, (low + high) / 2.0), item);
        }
    }
}
