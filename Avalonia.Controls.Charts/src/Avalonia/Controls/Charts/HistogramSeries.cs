using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a histogram series that bins raw numeric data into frequency counts.
/// Built on top of <see cref="CartesianSeries"/> by deriving data points from binned counts.
/// </summary>
public class HistogramSeries : CartesianSeries
{
    /// <summary>
/// Identifies the <see cref="BinCount"/> styled property.
/// </summary>
public static readonly StyledProperty<int> BinCountProperty =
        AvaloniaProperty.Register<HistogramSeries, int>(nameof(BinCount), 10);

    /// <summary>
/// Identifies the <see cref="BinWidth"/> styled property.
/// </summary>
public static readonly StyledProperty<double?> BinWidthProperty =
        AvaloniaProperty.Register<HistogramSeries, double?>(nameof(BinWidth));

    /// <summary>
/// Identifies the <see cref="BarWidth"/> styled property.
/// </summary>
public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<HistogramSeries, double>(nameof(BarWidth), 0.9);

    /// <summary>
/// Identifies the <see cref="BarCornerRadius"/> styled property.
/// </summary>
public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
        AvaloniaProperty.Register<HistogramSeries, CornerRadius>(
            nameof(BarCornerRadius),
            new CornerRadius(2, 2, 0, 0));

    private int _lastValueCount;

static HistogramSeries()
    {
        AffectsRender<HistogramSeries>(BinCountProperty, BinWidthProperty, BarWidthProperty, BarCornerRadiusProperty);
    }

    /// <summary>
    /// Gets or sets the desired number of bins used to group data.
    /// </summary>
    public int BinCount
    {
        get => GetValue(BinCountProperty);
        set => SetValue(BinCountProperty, value);
    }

    /// <summary>
    /// Gets or sets the explicit bin width. When null, it is derived from the data range and <see cref="BinCount"/>.
    /// </summary>
    public double? BinWidth
    {
        get => GetValue(BinWidthProperty);
        set => SetValue(BinWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the visual bar width relative to the bin width.
    /// </summary>
    public double BarWidth
    {
        get => GetValue(BarWidthProperty);
        set => SetValue(BarWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the corner radius applied to each histogram bar.
    /// </summary>
    public CornerRadius BarCornerRadius
    {
        get => GetValue(BarCornerRadiusProperty);
        set => SetValue(BarCornerRadiusProperty, value);
    }

    /// <summary>
    /// Gets the currently computed histogram bins.
    /// </summary>
    public IEnumerable<HistogramBin> GetBins()
    {
        // The count is reset before any early exit, so a null source or an empty result leaves it
        // at zero rather than at the previous run's value.
        _lastValueCount = 0;
        if (ItemsSource is null)
            yield break;

        // Lists whose first item is numeric take the indexed path, which reads values twice by
        // index instead of enumerating twice.
        if (ItemsSource is IList list && ChartPointMath.HasNumericFirstItem(list))
        {
            foreach (var bin in GetBinsFromList(list))
                yield return bin;

            yield break;
        }

        // A non-collection source may not enumerate the same way a second time, so its values are
        // buffered during the first pass; collections are simply enumerated again.
        var needsFallbackBuffer = ItemsSource is not ICollection;
        List<double>? valuesFallback = needsFallbackBuffer ? new List<double>() : null;
        int sampleCount = 0;
        double globalMin = 0, globalMax = 0;

        foreach (var item in ItemsSource)
        {
            if (TryExtractDoubleValue(item, out var value))
            {
                if (sampleCount == 0)
                {
                    globalMin = value;
                    globalMax = value;
                }
                else
                {
                    if (value < globalMin) globalMin = value;
                    if (value > globalMax) globalMax = value;
                }

                valuesFallback?.Add(value);
                sampleCount++;
            }
        }

        _lastValueCount = sampleCount;
        if (sampleCount == 0)
            yield break;

        // When every value is equal the range would be zero, so it widens to at least 1, or to 10%
        // of the magnitude; for all values 50 the range becomes 5, giving ten bins of width 0.5
        // with BinCount 10.
        var range = globalMax - globalMin;
        if (range == 0)
            range = Math.Max(1.0, Math.Abs(globalMax) * 0.1);

        // An explicit BinWidth overrides BinCount, so the bin count follows from the range
        // instead: range 10 with width 3 gives Ceiling(3.33) = 4 bins.
        var targetBinWidth = BinWidth ?? range / BinCount;
        // Infinite or NaN widths, and zero or negative ones from BinWidth or BinCount, yield no
        // bins rather than dividing by zero or allocating a wrong count.
        if (!double.IsFinite(targetBinWidth))
            yield break;
        if (targetBinWidth <= 0)
            yield break;
        var binCount = (int)Math.Ceiling(range / targetBinWidth);
        if (binCount <= 0)
            yield break;

        var counts = new int[binCount];
        if (valuesFallback != null)
        {
            for (int i = 0; i < valuesFallback.Count; i++)
                counts[GetBinIndex(valuesFallback[i], globalMin, globalMax, targetBinWidth, binCount)]++;
        }
        else
        {
            foreach (var item in ItemsSource)
            {
                if (TryExtractDoubleValue(item, out var value))
                    counts[GetBinIndex(value, globalMin, globalMax, targetBinWidth, binCount)]++;
            }
        }

        for (int i = 0; i < binCount; i++)
        {
            // Bins start at the data minimum, so the last bin can reach past the maximum when the
            // width does not divide the range evenly.
            var start = globalMin + i * targetBinWidth;
            var end = start + targetBinWidth;
            var count = counts[i];
            yield return new HistogramBin(start, end, count);
        }
    }

    /// <summary>
    /// Converts histogram bins to standard cartesian data points for rendering and caching.
    /// </summary>
    public override IEnumerable<CartesianDataPoint> GetDataPoints()
    {
        foreach (var (start, end, count) in GetBins())
        {
            // Each bin becomes a category labelled by its bounds with up to two decimals, for
            // example "1.5-3"; the count is the plotted value.
            var label = $"{start:0.##}-{end:0.##}";
            yield return new CartesianDataPoint(label, count);
        }
    }

    // Helper to extract double values using fast-path checks
#pragma warning disable CS8601
    private bool TryExtractDoubleValue(object item, out double value)
    {
        if (TryGetDouble(item, out var fast))
            value = fast;
        else
            value = ExtractValue(item);

        // Non-finite values, including NaN from a failed extraction, are excluded from both the
        // min/max scan and the counts.
        return double.IsFinite(value);
    }
#pragma warning restore CS8601

    // Helper to compute bin index for any value
    private static int GetBinIndex(double value, double min, double max, double width, int count)
    {
        // The maximum lands exactly on the upper edge of the last bin, so it is forced into that
        // bin rather than one past the end.
        if (value >= max && max > min)
            return count - 1;
        // The clamp keeps floating-point rounding and values outside the scanned range from
        // indexing past either end of the counts array.
        return Math.Clamp((int)((value - min) / width), 0, count - 1);
    }

    // Helper for unboxed double extraction using type checks
#pragma warning disable CS8601
    private static bool TryGetDouble(object item, out double value)
    {
        if (item is double d) { value = d; return true; }
        if (item is int i) { value = i; return true; }
        if (item is float f) { value = f; return true; }
        if (item is decimal dec) { value = (double)dec; return true; }
        if (item is long l) { value = l; return true; }
        if (item is short s) { value = s; return true; }
        if (item is byte b) { value = b; return true; }
        value = double.NaN;
        return false;
    }
#pragma warning restore CS8601

    // Bins a list of numeric items through indexed access.
    private IEnumerable<HistogramBin> GetBinsFromList(IList list)
    {
        var values = new NumericSequence(list);
        var sampleCount = 0;
        var globalMin = 0d;
        var globalMax = 0d;

        for (var i = 0; i < values.Count; i++)
        {
            var value = values[i];
            if (!double.IsFinite(value))
                continue;

            if (sampleCount == 0)
            {
                globalMin = value;
                globalMax = value;
            }
            else
            {
                if (value < globalMin) globalMin = value;
                if (value > globalMax) globalMax = value;
            }

            sampleCount++;
        }

        _lastValueCount = sampleCount;
        if (sampleCount == 0)
            yield break;

        var range = globalMax - globalMin;
        if (range == 0)
            range = Math.Max(1.0, Math.Abs(globalMax) * 0.1);

        var targetBinWidth = BinWidth ?? range / BinCount;
        if (!double.IsFinite(targetBinWidth) || targetBinWidth <= 0)
            yield break;

        var binCount = (int)Math.Ceiling(range / targetBinWidth);
        if (binCount <= 0)
            yield break;

        var counts = new int[binCount];
        for (int i = 0; i < values.Count; i++)
        {
            var value = values[i];
            if (double.IsFinite(value))
                counts[GetBinIndex(value, globalMin, globalMax, targetBinWidth, binCount)]++;
        }

        for (var i = 0; i < binCount; i++)
        {
            var start = globalMin + i * targetBinWidth;
            var end = start + targetBinWidth;
            yield return new HistogramBin(start, end, counts[i]);
        }
    }

private readonly List<HistogramBin> _binsScratch = new();
    
/// <summary>
/// Initializes a new instance of the <see cref="HistogramSeries"/> class.
/// </summary>
public HistogramSeries()
    {
    }
}
