/*
 * Computes Bollinger Bands over a target series and draws them: a simple moving average of each
 * window of Period values, plus upper and lower bands at StandardDeviations times that window's
 * population standard deviation. Results live in three index-aligned buffers (middle, upper,
 * lower), with NaN where no full window of finite values exists. When the series is a supported
 * line-type series whose ItemsSource is a numeric IList, a cached category snapshot lets appended
 * or edited items refresh only the affected windows. Other series take a full pass over
 * GetDataPoints. Rendering calls EnsureComputed first, then tries a dense per-pixel fast path,
 * else projects the cached band tuples and decimates them before drawing the fill, the band lines
 * and the average.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Both calculation paths feed the same three buffers. The list and render caches below are reused
/// across calls so redraws do not allocate new collections.
/// </summary>
public class BollingerBandsIndicator : ChartTechnicalIndicator
{
    /// <summary>
    /// Finite band values paired with their category, which is a series category on the full path
    /// or an integer index on the list path. The general render path iterates this list.
    /// </summary>
    private readonly List<(object Category, double MiddleValue, double UpperValue, double LowerValue)> calculatedBands = new();
    /// <summary>
    /// Middle-line points handed to the base class's line renderer; kept in step with
    /// calculatedBands.
    /// </summary>
    private readonly List<ChartTechnicalIndicator.IndicatorPoint> indicatorPoints = new();
    /// <summary>
    /// Filled only on the full path, so RebuildIndicatorPoints can look up each index's category;
    /// the list path clears it.
    /// </summary>
    private readonly List<CartesianDataPoint> seriesDataPoints = new();
    private readonly List<double> seriesValues = new();
    /// <summary>
    /// Middle band per source index; NaN during warm-up or when the window holds a non-finite
    /// value. Its Count is also compared with the source count to detect appends.
    /// </summary>
    private readonly List<double> simpleMovingAverageBuffer = new();
    private readonly List<double> upperBandBuffer = new();
    private readonly List<double> lowerBandBuffer = new();
    /// <summary>
    /// Projected points before decimation; renderBandPoints then holds the decimated or
    /// column-sampled output.
    /// </summary>
    private readonly List<(Point Middle, Point Upper, Point Lower)> renderRawBandPoints = new();
    private readonly List<(Point Middle, Point Upper, Point Lower)> renderBandPoints = new();
    private readonly List<Point> renderMiddlePoints = new();
    /// <summary>
    /// Per-pixel-column extremes used by BuildLinearBandPoints: the lower buffer keeps the smallest
    /// upper-band Y, the upper buffer the largest lower-band Y.
    /// </summary>
    private readonly List<double> renderColumnLowerBuffer = new();
    private readonly List<double> renderColumnUpperBuffer = new();
    /// <summary>
    /// Snapshot of the list source from the last full recompute; DetermineAppendRefreshKind
    /// compares it with the live list.
    /// </summary>
    private readonly List<double> computeCategoryCacheBuffer = new();
    /// <summary>
    /// Version stamp recorded by MarkComputed; -1 means never computed, so the first EnsureComputed
    /// always computes.
    /// </summary>
    private int computeSnapshotVersion = -1;
    /// <summary>
    /// Period and StandardDeviations used for the cached buffers; a mismatch with the current
    /// properties forces a full recompute.
    /// </summary>
    private int incrementalPeriod = -1;
    private double incrementalStandardDeviations = double.NaN;
    /// <summary>
    /// True when the buffers came from the list path, meaning calculatedBands must use indices as
    /// categories and the linear fast path may be used.
    /// </summary>
    private bool isIncrementalCalculationValid;
    /// <summary>
    /// False whenever the buffers changed without calculatedBands and indicatorPoints being
    /// rebuilt.
    /// </summary>
    private bool isRenderCacheValid;
    /// <summary>
    /// Per-component legend toggles; when both are false, nothing is drawn or reported for bounds.
    /// </summary>
    private bool showMovingAverage = true;
    private bool showBands = true;

    public static readonly StyledProperty<int> PeriodProperty =
        AvaloniaProperty.Register<BollingerBandsIndicator, int>(nameof(Period), 20);

    public static readonly StyledProperty<double> StandardDeviationsProperty =
        AvaloniaProperty.Register<BollingerBandsIndicator, double>(nameof(StandardDeviations), 2.0);

    public static readonly StyledProperty<IBrush?> UpperBandStrokeProperty =
        AvaloniaProperty.Register<BollingerBandsIndicator, IBrush?>(nameof(UpperBandStroke), Brushes.Gray);

    public static readonly StyledProperty<IBrush?> LowerBandStrokeProperty =
        AvaloniaProperty.Register<BollingerBandsIndicator, IBrush?>(nameof(LowerBandStroke), Brushes.Gray);

    /// <summary>
    /// Partly transparent gray used as the default band fill.
    /// </summary>
    private static readonly IBrush DefaultBandFill = new SolidColorBrush(Color.Parse("#33808080"));

    public static readonly StyledProperty<IBrush?> BandFillProperty =
        AvaloniaProperty.Register<BollingerBandsIndicator, IBrush?>(nameof(BandFill), DefaultBandFill);

    static BollingerBandsIndicator()
    {
        // Set default title for Bollinger Bands
        TitleProperty.OverrideDefaultValue<BollingerBandsIndicator>("Bollinger Bands");
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // Base handling runs first so inherited properties such as visibility and stroke keep
        // their behavior.
        base.OnPropertyChanged(change);

        // Handle property changes that affect the Bollinger Bands calculation or visual style
        if (change.Property == PeriodProperty ||
            change.Property == StandardDeviationsProperty ||
            change.Property == UpperBandStrokeProperty ||
            change.Property == LowerBandStrokeProperty ||
            change.Property == BandFillProperty)
        {
            // Style-only changes avoid invalidating the cached series calculation.
            if (change.Property == UpperBandStrokeProperty ||
                change.Property == LowerBandStrokeProperty ||
                change.Property == BandFillProperty)
            {
                OwnerChart?.InvalidateLegendCache();
            }

            // Only Period and StandardDeviations change the numbers; MarkDataDirty makes the next
            // EnsureComputed rerun Compute, and the flag tells NotifyChartChanged whether a
            // recalculation is involved.
            bool requiresCalculation = change.Property == PeriodProperty ||
                                       change.Property == StandardDeviationsProperty;
            if (requiresCalculation)
            {
                MarkDataDirty();
            }
            NotifyChartChanged(requiresCalculation);
        }
    }

    public int Period
    {
        get => GetValue(PeriodProperty);
        set => SetValue(PeriodProperty, value);
    }

    public double StandardDeviations
    {
        get => GetValue(StandardDeviationsProperty);
        set => SetValue(StandardDeviationsProperty, value);
    }

    public IBrush? UpperBandStroke
    {
        get => GetValue(UpperBandStrokeProperty);
        set => SetValue(UpperBandStrokeProperty, value);
    }

    public IBrush? LowerBandStroke
    {
        get => GetValue(LowerBandStrokeProperty);
        set => SetValue(LowerBandStrokeProperty, value);
    }

    public IBrush? BandFill
    {
        get => GetValue(BandFillProperty);
        set => SetValue(BandFillProperty, value);
    }

    /// <summary>
    /// Rebuilds the bands from the current series and stamps the snapshot version so EnsureComputed
    /// skips work until IsComputedCurrent reports a change.
    /// </summary>
    public override void Compute()
    {
        EnsureCalculatedBands();
        MarkComputed(ref computeSnapshotVersion);
    }

    private void EnsureComputed()
    {
        if (!IsComputedCurrent(computeSnapshotVersion))
        {
            Compute();
        }
    }

    /// <summary>
    /// Returns true when band values changed: either a full recompute is now pending (data marked
    /// dirty) or a rolling update was applied in place. Returns false when the source is
    /// unsupported or unchanged. Because DetermineAppendRefreshKind can rewrite buffer entries, an
    /// incremental result also stamps the version and invalidates the render cache.
    /// </summary>
    internal override bool UsesCustomBounds()
    {
        if (!TryGetSupportedSeriesValues(out IList values))
        {
            return false;
        }

        CacheStatus refreshKind = DetermineAppendRefreshKind(values);
        if (refreshKind == CacheStatus.FullRecompute)
        {
            MarkDataDirty();
            return true;
        }

        MarkComputed(ref computeSnapshotVersion);
        if (refreshKind == CacheStatus.Incremental)
        {
            isRenderCacheValid = false;
            return true;
        }

        return false;
    }

    private void EnsureCalculatedBands()
    {
        // A missing series, a non-positive period or a non-finite multiplier leaves every cache
        // empty, so rendering and bounds produce nothing.
        if (TargetSeries == null || Period <= 0 || !double.IsFinite(StandardDeviations))
        {
            ClearCalculatedBands();
            computeCategoryCacheBuffer.Clear();
            return;
        }

        // List-backed supported series go through the diffing path, which may reuse most of the
        // previous result.
        if (TryGetSupportedSeriesValues(out IList supportedValues))
        {
            RecalculateBandsIncrementally(supportedValues);
            return;
        }

        // Fallback full pass: copies every data point so categories are available later, then
        // recomputes all windows from the copied values.
        ClearCalculatedBands();
        computeCategoryCacheBuffer.Clear();
        foreach (CartesianDataPoint point in TargetSeries.GetDataPoints())
        {
            seriesDataPoints.Add(point);
            seriesValues.Add(point.Value);
        }

        if (seriesDataPoints.Count == 0)
        {
            return;
        }

        ComputeBandSeries(seriesValues, Period, StandardDeviations, simpleMovingAverageBuffer, upperBandBuffer, lowerBandBuffer);
        RebuildIndicatorPoints();
    }

    private void ClearCalculatedBands()
    {
        calculatedBands.Clear();
        indicatorPoints.Clear();
        seriesDataPoints.Clear();
        seriesValues.Clear();
        simpleMovingAverageBuffer.Clear();
        upperBandBuffer.Clear();
        lowerBandBuffer.Clear();
        isIncrementalCalculationValid = false;
        isRenderCacheValid = false;
        incrementalPeriod = -1;
        incrementalStandardDeviations = double.NaN;
    }

    /// <summary>
    /// On the list path seriesDataPoints is not used, since categories become item indices. None
    /// keeps everything; Incremental means RecalculateRolling already patched the buffers;
    /// FullRecompute rebuilds the buffers and the snapshot and records the parameters used.
    /// </summary>
    private void RecalculateBandsIncrementally(IList values)
    {
        seriesDataPoints.Clear();
        seriesValues.Clear();
        isIncrementalCalculationValid = true;

        CacheStatus refreshKind = DetermineAppendRefreshKind(values);
        if (refreshKind == CacheStatus.None)
        {
            return;
        }

        if (refreshKind == CacheStatus.Incremental)
        {
            isRenderCacheValid = false;
            return;
        }

        calculatedBands.Clear();
        indicatorPoints.Clear();
        isRenderCacheValid = false;
        ComputeBandSeriesFromItems(values, Period, StandardDeviations, simpleMovingAverageBuffer, upperBandBuffer, lowerBandBuffer);
        SourceCache.CopyIntoTarget(values, computeCategoryCacheBuffer);
        incrementalPeriod = Period;
        incrementalStandardDeviations = StandardDeviations;
        // For more than 1000 values the point lists are left stale (isRenderCacheValid is false),
        // so they are built only if the general render path needs them.
        if (simpleMovingAverageBuffer.Count <= 1000)
        {
            BuildIndicatorPoints();
        }
    }

    /// <summary>
    /// Any change in source count, in buffer lengths or in parameters cannot be patched, e.g. one
    /// appended item makes Count differ by one and forces a full recompute. Otherwise the snapshot
    /// diff decides; changed ranges are recalculated here as a side effect before returning
    /// Incremental.
    /// </summary>
    private CacheStatus DetermineAppendRefreshKind(IList values)
    {
        if (simpleMovingAverageBuffer.Count != values.Count
            || upperBandBuffer.Count != values.Count
            || lowerBandBuffer.Count != values.Count
            || incrementalPeriod != Period
            || !StandardDeviations.Equals(incrementalStandardDeviations)
            || computeCategoryCacheBuffer.Count != values.Count)
        {
            return CacheStatus.FullRecompute;
        }

        CacheCheckResult delta = SourceCache.UpdateAndDiff(values, computeCategoryCacheBuffer);
        if (delta.RequiresFullRecompute)
        {
            return CacheStatus.FullRecompute;
        }

        if (!delta.HasChanges)
        {
            return CacheStatus.None;
        }

        RecalculateRolling(values, delta.FirstChangedIndex, delta.LastChangedIndex);
        return CacheStatus.Incremental;
    }

    /// <summary>
    /// A value at index i lies in the windows ending at i through i+Period-1, so only that span is
    /// recomputed, and no window ends before Period-1. Example: Period 20, only index 50 changed,
    /// 100 items: indices 50 to 69 are rewritten. If the span is empty, nothing is done.
    /// </summary>
    private void RecalculateRolling(IList values, int firstChangedIndex, int lastChangedIndex)
    {
        var context = new NumericSequence(values);
        int firstCalculationIndex = Math.Max(Period - 1, firstChangedIndex);
        int lastCalculationIndex = Math.Min(context.Count - 1, lastChangedIndex + Period - 1);
        if (firstCalculationIndex > lastCalculationIndex)
        {
            return;
        }

        // Seeds the running sums with the full window ending at firstCalculationIndex, skipping
        // non-finite values so they lower runningCount instead of poisoning the sums.
        int initialWindowStart = firstCalculationIndex - Period + 1;
        double runningSum = 0.0;
        double runningSquareSum = 0.0;
        int runningCount = 0;
        for (int index = initialWindowStart; index <= firstCalculationIndex; index++)
        {
            double value = context[index];
            if (double.IsFinite(value))
            {
                runningSum += value;
                runningSquareSum += value * value;
                runningCount++;
            }
        }

        for (int index = firstCalculationIndex; index <= lastCalculationIndex; index++)
        {
            // runningCount equals Period only when every value in the window is finite; any gap
            // yields NaN for that index, matching the full computation.
            if (runningCount == Period)
            {
                double average = runningSum / Period;
                // Population variance as mean of squares minus squared mean, e.g. 1,2,3 with
                // Period 3: 14/3 - 4 = 0.667, deviation 0.816, upper 3.633 and lower 0.367 at 2
                // deviations. The clamp absorbs tiny negative results from floating-point
                // cancellation.
                double variance = runningSquareSum / Period - average * average;
                double standardDeviation = Math.Sqrt(Math.Max(0.0, variance));
                simpleMovingAverageBuffer[index] = average;
                upperBandBuffer[index] = average + standardDeviation * StandardDeviations;
                lowerBandBuffer[index] = average - standardDeviation * StandardDeviations;
            }
            else
            {
                simpleMovingAverageBuffer[index] = double.NaN;
                upperBandBuffer[index] = double.NaN;
                lowerBandBuffer[index] = double.NaN;
            }

            // Stopping here avoids reading index+1 past the recalculated span, which may be past
            // the end of the list.
            if (index == lastCalculationIndex)
            {
                break;
            }

            // Slides the window one step: drops the oldest value and adds the next, each only if
            // finite, mirroring how it was counted in.
            double removedValue = context[index - Period + 1];
            if (double.IsFinite(removedValue))
            {
                runningSum -= removedValue;
                runningSquareSum -= removedValue * removedValue;
                runningCount--;
            }

            double addedValue = context[index + 1];
            if (double.IsFinite(addedValue))
            {
                runningSum += addedValue;
                runningSquareSum += addedValue * addedValue;
                runningCount++;
            }
        }
    }

    /// <summary>
    /// calculatedBands uses indices as categories on the list path and series categories on the
    /// full path, so the rebuild must match the path that produced the buffers.
    /// </summary>
    private void RefreshIndicatorPointsIfNeeded()
    {
        if (isRenderCacheValid)
        {
            return;
        }

        if (isIncrementalCalculationValid)
        {
            BuildIndicatorPoints();
            return;
        }

        RebuildIndicatorPoints();
    }

    /// <summary>
    /// List path: each finite index becomes its own category, so the X lookup in Render treats
    /// positions as numeric indices.
    /// </summary>
    private void BuildIndicatorPoints()
    {
        calculatedBands.Clear();
        indicatorPoints.Clear();

        for (int index = 0; index < simpleMovingAverageBuffer.Count; index++)
        {
            double middle = simpleMovingAverageBuffer[index];
            double upper = upperBandBuffer[index];
            double lower = lowerBandBuffer[index];
            if (!double.IsFinite(middle) || !double.IsFinite(upper) || !double.IsFinite(lower))
            {
                continue;
            }

            calculatedBands.Add((index, middle, upper, lower));
            indicatorPoints.Add(new ChartTechnicalIndicator.IndicatorPoint(index, middle));
        }

        isRenderCacheValid = true;
    }

    /// <summary>
    /// Full path: the count is capped by both lists, and seriesDataPoints[index] supplies the
    /// category for the same index in the value buffers.
    /// </summary>
    private void RebuildIndicatorPoints()
    {
        calculatedBands.Clear();
        indicatorPoints.Clear();

        int count = Math.Min(seriesDataPoints.Count, simpleMovingAverageBuffer.Count);
        for (int index = 0; index < count; index++)
        {
            double middle = simpleMovingAverageBuffer[index];
            double upper = upperBandBuffer[index];
            double lower = lowerBandBuffer[index];
            if (!double.IsFinite(middle) || !double.IsFinite(upper) || !double.IsFinite(lower))
            {
                continue;
            }

            object category = seriesDataPoints[index].Category;
            calculatedBands.Add((category, middle, upper, lower));
            indicatorPoints.Add(new ChartTechnicalIndicator.IndicatorPoint(category, middle));
        }

        isRenderCacheValid = true;
    }

    /// <summary>
    /// Incremental diffing needs one of the listed exact series types, an IList ItemsSource and a
    /// numeric first item; otherwise values is an empty array and false is returned.
    /// </summary>
    private bool TryGetSupportedSeriesValues(out IList values)
    {
        CartesianSeries? series = TargetSeries;
        if (series != null && SupportsIncrementalSeriesType(series)
            && series.ItemsSource is IList itemsSource
            && ChartPointMath.HasNumericFirstItem(itemsSource))
        {
            values = itemsSource;
            return true;
        }

        values = Array.Empty<double>();
        return false;
    }

    private static bool SupportsIncrementalSeriesType(CartesianSeries series)
    {
        // Exact type comparison, so subclasses of these series fall back to the full path.
        Type seriesType = series.GetType();
        return seriesType == typeof(LineSeries)
            || seriesType == typeof(AreaSeries)
            || seriesType == typeof(ScatterLineSeries)
            || seriesType == typeof(SplineSeries)
            || seriesType == typeof(SplineAreaSeries)
            || seriesType == typeof(StepLineSeries);
    }

    /// <summary>
    /// Only fully valid indices contribute, and only for the visible components, so hidden bands do
    /// not widen the value axis; the buffers are computed first if they are out of date.
    /// </summary>
    protected internal override IEnumerable<double> GetValuesForBounds()
    {
        if (!IsVisible || (!showMovingAverage && !showBands))
        {
            yield break;
        }

        EnsureComputed();
        for (int i = 0; i < simpleMovingAverageBuffer.Count; i++)
        {
            if (double.IsFinite(simpleMovingAverageBuffer[i]) && double.IsFinite(upperBandBuffer[i]) && double.IsFinite(lowerBandBuffer[i]))
            {
                if (showMovingAverage)
                {
                    yield return simpleMovingAverageBuffer[i];
                }

                if (showBands)
                {
                    yield return upperBandBuffer[i];
                    yield return lowerBandBuffer[i];
                }
            }
        }
    }

    /// <summary>
    /// Two entries share the same indicator index: the moving average line and the band swatch,
    /// each with its own toggle.
    /// </summary>
    public override IEnumerable<ChartLegendItem> GetLegendItems(int indicatorIndex)
    {
        yield return new ChartLegendItem
        {
            Text = "SMA",
            Fill = Stroke ?? Brushes.Blue,
            Stroke = Stroke ?? Brushes.Blue,
            MarkerShape = LegendMarkerShape.Line,
            IsVisible = IsVisible && showMovingAverage,
            SeriesIndex = indicatorIndex,
            ToggleAction = ToggleSimpleMovingAverageVisibility
        };

        // The band marker uses both strokes, falling back to the other band's brush and then to
        // gray.
        yield return new ChartLegendItem
        {
            Text = Title ?? "Bollinger Bands",
            Fill = BandFill ?? Brushes.Transparent, // Background for the band
            Stroke = UpperBandStroke ?? LowerBandStroke ?? Brushes.Gray,
            SecondaryStroke = LowerBandStroke ?? UpperBandStroke ?? Brushes.Gray,
            MarkerShape = LegendMarkerShape.Band,
            IsVisible = IsVisible && showBands,
            SeriesIndex = indicatorIndex,
            ToggleAction = ToggleBollingerBandsVisibility
        };
    }

    /// <summary>
    /// While the indicator is hidden, a click shows it again with the moving average forced on
    /// rather than flipping the flag.
    /// </summary>
    private void ToggleSimpleMovingAverageVisibility()
    {
        if (!IsVisible)
        {
            showMovingAverage = true;
            IsVisible = true;
            return;
        }

        SetSimpleMovingAverageVisibility(!showMovingAverage);
    }

    /// <summary>
    /// Same rule as the moving average toggle, for the bands component.
    /// </summary>
    private void ToggleBollingerBandsVisibility()
    {
        if (!IsVisible)
        {
            showBands = true;
            IsVisible = true;
            return;
        }

        SetBollingerBandsVisibility(!showBands);
    }

    /// <summary>
    /// Unchanged values return early so a redundant toggle triggers no redraw.
    /// </summary>
    private void SetSimpleMovingAverageVisibility(bool visible)
    {
        if (showMovingAverage == visible)
        {
            return;
        }

        showMovingAverage = visible;
        UpdateVisibilityAfterComponentToggle();
    }

    private void SetBollingerBandsVisibility(bool visible)
    {
        if (showBands == visible)
        {
            return;
        }

        showBands = visible;
        UpdateVisibilityAfterComponentToggle();
    }

    /// <summary>
    /// The indicator stays visible while at least one component is on. If IsVisible itself changes,
    /// that property change is relied on for the update; otherwise the legend and chart are
    /// notified directly, since only internal flags changed.
    /// </summary>
    private void UpdateVisibilityAfterComponentToggle()
    {
        bool visible = showMovingAverage || showBands;
        if (IsVisible != visible)
        {
            IsVisible = visible;
            return;
        }

        NotifyPlotAreaToggleChanged();
    }

    private void NotifyPlotAreaToggleChanged()
    {
        OwnerChart?.InvalidateLegendCache();
        NotifyChartChanged(true);
    }

    /// <summary>
    /// Convenience wrapper returning one tuple per input value, NaN-filled where no band exists.
    /// </summary>
    internal static List<(double Middle, double Upper, double Lower)> ComputeBandTuples(
        List<double> values,
        int period,
        double standardDeviations)
    {
        var middleBuffer = new List<double>(values.Count);
        var upperBuffer = new List<double>(values.Count);
        var lowerBuffer = new List<double>(values.Count);
        ComputeBandSeries(values, period, standardDeviations, middleBuffer, upperBuffer, lowerBuffer);

        var result = new List<(double, double, double)>(values.Count);
        for (int index = 0; index < values.Count; index++)
        {
            result.Add((middleBuffer[index], upperBuffer[index], lowerBuffer[index]));
        }

        return result;
    }

    /// <summary>
    /// Single pass over all values with a running sum and sum of squares; each buffer is sized to
    /// values.Count and pre-filled with NaN, so invalid parameters or fewer values than the period
    /// leave it all NaN.
    /// </summary>
    internal static void ComputeBandSeries(
        IReadOnlyList<double> values,
        int period,
        double standardDeviations,
        List<double> middleBuffer,
        List<double> upperBuffer,
        List<double> lowerBuffer)
    {
        ResetBandBuffers(values.Count, middleBuffer, upperBuffer, lowerBuffer);

        if (period <= 0 || !double.IsFinite(standardDeviations))
        {
            return;
        }

        if (values.Count < period)
        {
            return;
        }

        double runningSum = 0.0;
        double runningSquareSum = 0.0;
        int runningCount = 0;
        for (int index = 0; index < values.Count; index++)
        {
            double current = values[index];
            if (double.IsFinite(current))
            {
                runningSum += current;
                runningSquareSum += current * current;
                runningCount++;
            }

            // After adding values[index] and removing values[index - period], the window covers
            // index-period+1 through index.
            if (index >= period)
            {
                double removed = values[index - period];
                if (double.IsFinite(removed))
                {
                    runningSum -= removed;
                    runningSquareSum -= removed * removed;
                    runningCount--;
                }
            }

            // The window holds at most period finite values, so this holds only when none of them
            // is NaN or infinite.
            if (index >= period - 1 && runningCount >= period)
            {
                double average = runningSum / period;
                double variance = runningSquareSum / period - average * average;
                double standardDeviation = Math.Sqrt(Math.Max(0.0, variance));
                middleBuffer[index] = average;
                upperBuffer[index] = average + standardDeviation * standardDeviations;
                lowerBuffer[index] = average - standardDeviation * standardDeviations;
            }
        }
    }

    /// <summary>
    /// Same algorithm as ComputeBandSeries, reading numbers from an item list through
    /// NumericSequence so values are extracted from the source items.
    /// </summary>
    internal static void ComputeBandSeriesFromItems(
        IList values,
        int period,
        double standardDeviations,
        List<double> middleBuffer,
        List<double> upperBuffer,
        List<double> lowerBuffer)
    {
        var context = new NumericSequence(values);
        ResetBandBuffers(context.Count, middleBuffer, upperBuffer, lowerBuffer);

        if (period <= 0 || !double.IsFinite(standardDeviations))
        {
            return;
        }

        if (context.Count < period)
        {
            return;
        }

        double runningSum = 0.0;
        double runningSquareSum = 0.0;
        int runningCount = 0;
        for (int index = 0; index < context.Count; index++)
        {
            double current = context[index];
            if (double.IsFinite(current))
            {
                runningSum += current;
                runningSquareSum += current * current;
                runningCount++;
            }

            if (index >= period)
            {
                double removed = context[index - period];
                if (double.IsFinite(removed))
                {
                    runningSum -= removed;
                    runningSquareSum -= removed * removed;
                    runningCount--;
                }
            }

            if (index >= period - 1 && runningCount >= period)
            {
                double average = runningSum / period;
                double variance = runningSquareSum / period - average * average;
                double standardDeviation = Math.Sqrt(Math.Max(0.0, variance));
                middleBuffer[index] = average;
                upperBuffer[index] = average + standardDeviation * standardDeviations;
                lowerBuffer[index] = average - standardDeviation * standardDeviations;
            }
        }
    }

    private static void ResetBandBuffers(
        int count,
        List<double> middleBuffer,
        List<double> upperBuffer,
        List<double> lowerBuffer)
    {
        ResetBuffer(middleBuffer, count);
        ResetBuffer(upperBuffer, count);
        ResetBuffer(lowerBuffer, count);
    }

    /// <summary>
    /// Grows capacity once before the adds, then fills with NaN so every index is addressable by
    /// the computation loops.
    /// </summary>
    private static void ResetBuffer(List<double> buffer, int count)
    {
        buffer.Clear();
        if (buffer.Capacity < count)
        {
            buffer.Capacity = count;
        }

        for (int index = 0; index < count; index++)
        {
            buffer.Add(double.NaN);
        }
    }

    /// <summary>
    /// Nothing is drawn unless the target series belongs to a CartesianChart and at least one
    /// component is shown. Dense list-backed data takes the per-pixel fast path; otherwise cached
    /// tuples are projected to pixels, decimated and drawn fill first, then band lines, then the
    /// average on top.
    /// </summary>
    public override void Render(DrawingContext context, Rect plotArea)
    {
        ChartBase? chartBase = TargetSeries?.OwnerChart;
        if (chartBase is not CartesianChart chart || (!showMovingAverage && !showBands)) return;
        EnsureComputed();

        if (RenderLinearFastPathIfEligible(context, plotArea))
        {
            return;
        }

        RefreshIndicatorPointsIfNeeded();
        // Fewer than two valid bands cannot form a line or area.
        if (calculatedBands.Count < 2)
        {
            return;
        }

        IndicatorRenderLayout layout = GetIndicatorRenderLayout(chart);

        // Normalized value 0 maps to the plot bottom, hence the flip because screen Y grows
        // downward.
        double Norm(double v) => 1.0 - chart.NormalizeValueToUnitRange(layout.VerticalAxis, v, layout.EffectiveMinY, layout.EffectiveMaxY);

        renderRawBandPoints.Clear();
        (Point Middle, Point Upper, Point Lower)? lastContinuousSegmentPoint = null;
        double lastContinuousSegmentX = double.NaN;
        bool isPreviousContinuousPointOutsideSegment = false;
        foreach ((object Category, double MiddleValue, double UpperValue, double LowerValue) band in calculatedBands)
        {
            double x;
            double continuousXValue = 0.0;
            // Continuous X axes map category values to numbers within XMin..XMax; points that
            // cannot be mapped are skipped.
            if (layout.UsesContinuousX)
            {
                if (!chart.TryGetContinuousPlotX(band.Category, layout.CategoryMap, layout.XMin, layout.XMax, layout.UsesContinuousX, out continuousXValue, false))
                    continue;
                x = plotArea.Left + chart.HorizontalValueToNormalizedPosition(continuousXValue, layout.XMin, layout.XMax) * plotArea.Width;
            }
            else
            {
                if (!chart.TryGetPlotCenterX(plotArea, band.Category, layout.CategoryMap, layout.XMin, layout.XMax, layout.UsesContinuousX, out x, true))
                    continue;
            }
            double yMiddle = plotArea.Top + Norm(band.MiddleValue) * plotArea.Height;
            double yUpper = plotArea.Top + Norm(band.UpperValue) * plotArea.Height;
            double yLower = plotArea.Top + Norm(band.LowerValue) * plotArea.Height;
            var point = (new Point(x, yMiddle), new Point(x, yUpper), new Point(x, yLower));
            // On continuous axes the chart helper decides how points near or outside the visible X
            // range are added, using the ref state carried across iterations.
            if (layout.UsesContinuousX)
            {
                CartesianChart.AppendContinuousLineRenderPoint(
                    renderRawBandPoints,
                    point,
                    continuousXValue,
                    layout.XMin,
                    layout.XMax,
                    ref lastContinuousSegmentPoint,
                    ref lastContinuousSegmentX,
                    ref isPreviousContinuousPointOutsideSegment);
            }
            else
            {
                renderRawBandPoints.Add(point);
            }
        }

        List<(Point Middle, Point Upper, Point Lower)> filteredPoints = DecimateBandPoints(renderRawBandPoints, plotArea.Width, renderBandPoints);
        if (filteredPoints.Count < 2) return;

        // Counts drawn geometries for diagnostics: one fill plus two band lines; the moving
        // average line is drawn by the base renderer and not counted here.
        int geometryDelta = 0;
        if (showBands)
        {
            if (BandFill != null)
            {
                RenderFilledBandArea(context, filteredPoints);
                geometryDelta++;
            }

            IBrush upperBrush = UpperBandStroke ?? Brushes.Gray;
            IBrush lowerBrush = LowerBandStroke ?? Brushes.Gray;
            Pen upperPen = PenCache.GetPen(upperBrush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);
            Pen lowerPen = PenCache.GetPen(lowerBrush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);

            RenderBandLine(context, filteredPoints, upperPen, BandLine.Upper);
            RenderBandLine(context, filteredPoints, lowerPen, BandLine.Lower);
            geometryDelta += 2;
        }

        if (showMovingAverage)
        {
            RenderIndicatorLine(context, plotArea, indicatorPoints);
        }

        if (chart.AreRenderDiagnosticsEnabled && geometryDelta > 0)
        {
            chart.RecordRenderGeometry(geometryDelta);
        }
    }

    /// <summary>
    /// Used only for list-path data that is dense relative to the plot width and a non-continuous X
    /// axis. It samples the buffers per pixel column instead of building calculatedBands and
    /// returns true when it handled drawing.
    /// </summary>
    private bool RenderLinearFastPathIfEligible(DrawingContext context, Rect plotArea)
    {
        if (!isIncrementalCalculationValid
            || simpleMovingAverageBuffer.Count < 2
            || !ChartPointMath.IsDataDense(simpleMovingAverageBuffer.Count, plotArea.Width, 1.0)
            || TargetSeries?.OwnerChart is not CartesianChart chart)
        {
            return false;
        }

        IndicatorRenderLayout layout = GetIndicatorRenderLayout(chart);
        if (layout.UsesContinuousX)
        {
            return false;
        }

        // Number of index slots across the visible range, e.g. XMin 0 and XMax 99 give 100 slots,
        // and a 500-pixel plot gives a point spacing of 5. A collapsed range falls back to the
        // category span.
        double slotCount = layout.XMax > layout.XMin
            ? Math.Max(1.0, layout.XMax - layout.XMin + 1.0)
            : Math.Max(1, CartesianChart.GetCategorySpan(layout.Categories, layout.XMax));
        if (slotCount <= 0)
        {
            return false;
        }

        double pointSpacing = plotArea.Width / slotCount;
        // When bands are hidden, renderBandPoints is passed only so later count checks have a
        // list; nothing is drawn from it.
        List<(Point Middle, Point Upper, Point Lower)> bandPoints = showBands
            ? BuildLinearBandPoints(chart, plotArea, layout, pointSpacing)
            : renderBandPoints;

        if (showBands && bandPoints.Count >= 2)
        {
            RenderFilledBandArea(context, bandPoints);
            IBrush upperBrush = UpperBandStroke ?? Brushes.Gray;
            IBrush lowerBrush = LowerBandStroke ?? Brushes.Gray;
            Pen upperPen = PenCache.GetPen(upperBrush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);
            Pen lowerPen = PenCache.GetPen(lowerBrush, 1.0, null, PenLineCap.Flat, PenLineJoin.Miter);
            RenderBandLine(context, bandPoints, upperPen, BandLine.Upper);
            RenderBandLine(context, bandPoints, lowerPen, BandLine.Lower);
        }

        List<Point>? middlePoints = null;
        if (showMovingAverage)
        {
            // The middle line is reduced to min/max points per column by the shared helper, using
            // the same normalization as the bands.
            middlePoints = ChartPointMath.BuildMinMaxLinePoints(
                simpleMovingAverageBuffer,
                renderMiddlePoints,
                plotArea.Width,
                plotArea.Left,
                plotArea.Bottom,
                plotArea.Height,
                pointSpacing,
                layout.XMin,
                layout.EffectiveMinY,
                layout.EffectiveMaxY,
                1.0,
                value => chart.NormalizeValueToUnitRange(layout.VerticalAxis, value, layout.EffectiveMinY, layout.EffectiveMaxY));
        }

        if (middlePoints != null && middlePoints.Count >= 2)
        {
            IBrush movingAverageBrush = Stroke ?? Brushes.Blue;
            Pen movingAveragePen = PenCache.GetPen(movingAverageBrush, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin);
            RenderNormalizedLinePoints(context, middlePoints, movingAveragePen);
        }

        // Band points count twice because each sampled point feeds two lines; geometry is fill
        // plus two lines when a fill brush is set, plus one for the average.
        if (chart.AreRenderDiagnosticsEnabled)
        {
            int bandPointCount = showBands && bandPoints.Count >= 2 ? bandPoints.Count * 2 : 0;
            int middlePointCount = middlePoints?.Count ?? 0;
            int geometryCount = 0;
            if (showBands && bandPoints.Count >= 2)
            {
                geometryCount += BandFill == null ? 2 : 3;
            }

            if (middlePoints != null && middlePoints.Count >= 2)
            {
                geometryCount++;
            }

            chart.RecordRenderSourceDataPoints(simpleMovingAverageBuffer.Count);
            chart.RecordRenderedDataPoints(middlePointCount + bandPointCount);
            chart.RecordDecimatedDataPoints(simpleMovingAverageBuffer.Count, Math.Max(middlePointCount, showBands ? bandPoints.Count : 0));
            chart.RecordRenderGeometry(geometryCount);
        }

        return true;
    }

    /// <summary>
    /// Builds an envelope with one sample per pixel column. For each visible finite index it keeps
    /// the topmost upper-band Y and the bottommost lower-band Y in that column, then emits the
    /// first point, one point per filled column, and the last point. renderBandPoints is both the
    /// output and the returned list.
    /// </summary>
    private List<(Point Middle, Point Upper, Point Lower)> BuildLinearBandPoints(
        CartesianChart chart,
        Rect plotArea,
        IndicatorRenderLayout layout,
        double pointSpacing)
    {
        renderBandPoints.Clear();
        if (pointSpacing <= 0)
        {
            return renderBandPoints;
        }

        int sampleLimit = Math.Max(2, (int)Math.Ceiling(plotArea.Width));
        FillBuffer(renderColumnLowerBuffer, sampleLimit, double.PositiveInfinity);
        FillBuffer(renderColumnUpperBuffer, sampleLimit, double.NegativeInfinity);

        // Visible indices run from the floor of XMin to the index at the plot's right edge, capped
        // by the buffer length.
        int firstVisibleIndex = (int)Math.Max(0.0, Math.Floor(layout.XMin));
        int lastVisibleIndex = Math.Min(
            simpleMovingAverageBuffer.Count - 1,
            (int)Math.Ceiling(layout.XMin + plotArea.Width / pointSpacing));
        if (firstVisibleIndex > lastVisibleIndex)
        {
            return renderBandPoints;
        }

        (Point Middle, Point Upper, Point Lower)? firstPoint = null;
        (Point Middle, Point Upper, Point Lower)? lastPoint = null;
        for (int index = firstVisibleIndex; index <= lastVisibleIndex; index++)
        {
            double middle = simpleMovingAverageBuffer[index];
            double upper = upperBandBuffer[index];
            double lower = lowerBandBuffer[index];
            if (!double.IsFinite(middle) || !double.IsFinite(upper) || !double.IsFinite(lower))
            {
                continue;
            }

            double x = plotArea.Left + (index - layout.XMin) * pointSpacing;
            if (!double.IsFinite(x))
            {
                continue;
            }

            double yMiddle = MapBandValueToY(middle, chart, plotArea, layout);
            double yUpper = MapBandValueToY(upper, chart, plotArea, layout);
            double yLower = MapBandValueToY(lower, chart, plotArea, layout);
            if (!double.IsFinite(yMiddle) || !double.IsFinite(yUpper) || !double.IsFinite(yLower))
            {
                continue;
            }

            var point = (new Point(x, yMiddle), new Point(x, yUpper), new Point(x, yLower));
            firstPoint ??= point;
            lastPoint = point;

            // Column from relative X position, e.g. x 250 pixels into a 500-pixel plot with 500
            // columns gives column 250; the clamp keeps edge points in range.
            int column = (int)((x - plotArea.Left) / plotArea.Width * sampleLimit);
            column = Math.Clamp(column, 0, sampleLimit - 1);
            renderColumnLowerBuffer[column] = Math.Min(renderColumnLowerBuffer[column], yUpper);
            renderColumnUpperBuffer[column] = Math.Max(renderColumnUpperBuffer[column], yLower);
        }

        // No valid point means the list stays empty and the caller draws nothing.
        if (firstPoint is not { } first ||
            lastPoint is not { } last)
        {
            return renderBandPoints;
        }

        AppendDistinctBandPoint(first);
        for (int column = 0; column < sampleLimit; column++)
        {
            double lower = renderColumnLowerBuffer[column];
            double upper = renderColumnUpperBuffer[column];
            if (!double.IsFinite(lower) || !double.IsFinite(upper))
            {
                continue;
            }

            // Each column's point sits at its center; the middle Y is the midpoint of the
            // envelope, not the moving average.
            double x = plotArea.Left + (column + 0.5) * plotArea.Width / sampleLimit;
            double middle = (lower + upper) * 0.5;
            AppendDistinctBandPoint((new Point(x, middle), new Point(x, lower), new Point(x, upper)));
        }

        AppendDistinctBandPoint(last);

        return renderBandPoints;
    }

    /// <summary>
    /// Converts a band value to a screen Y with the axis normalization, flipped so larger values
    /// sit higher.
    /// </summary>
    private static double MapBandValueToY(double value, CartesianChart chart, Rect plotArea, IndicatorRenderLayout layout)
    {
        double normalized = chart.NormalizeValueToUnitRange(layout.VerticalAxis, value, layout.EffectiveMinY, layout.EffectiveMaxY);
        return plotArea.Top + (1.0 - normalized) * plotArea.Height;
    }

    private static void FillBuffer(List<double> buffer, int count, double value)
    {
        buffer.Clear();
        if (buffer.Capacity < count)
        {
            buffer.Capacity = count;
        }

        for (int index = 0; index < count; index++)
        {
            buffer.Add(value);
        }
    }

    /// <summary>
    /// Closed polygon: along the upper band left to right, then back along the lower band right to
    /// left, filled with BandFill and no outline.
    /// </summary>
    private void RenderFilledBandArea(
        DrawingContext context,
        List<(Point Middle, Point Upper, Point Lower)> bandPoints)
    {
        if (BandFill == null || bandPoints.Count < 2)
        {
            return;
        }

        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(bandPoints[0].Upper, true);
            for (int i = 1; i < bandPoints.Count; i++)
            {
                ctx.LineTo(bandPoints[i].Upper, true);
            }

            for (int i = bandPoints.Count - 1; i >= 0; i--)
            {
                ctx.LineTo(bandPoints[i].Lower, true);
            }

            ctx.EndFigure(true);
        }

        context.DrawGeometry(BandFill, null, geometry);
    }

    /// <summary>
    /// Open polyline through one chosen component of each band point, stroked with the given pen
    /// and unfilled.
    /// </summary>
    private static void RenderBandLine(
        DrawingContext context,
        List<(Point Middle, Point Upper, Point Lower)> bandPoints,
        Pen pen,
        BandLine line)
    {
        if (bandPoints.Count < 2)
        {
            return;
        }

        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(GetBandPoint(bandPoints[0], line), false);
            for (int i = 1; i < bandPoints.Count; i++)
            {
                ctx.LineTo(GetBandPoint(bandPoints[i], line), true);
            }

            ctx.EndFigure(false);
        }

        context.DrawGeometry(null, pen, geometry);
    }

    private static void RenderNormalizedLinePoints(DrawingContext context, List<Point> points, Pen pen)
    {
        if (points.Count < 2)
        {
            return;
        }

        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            ctx.BeginFigure(points[0], false);
            for (int i = 1; i < points.Count; i++)
            {
                ctx.LineTo(points[i], true);
            }

            ctx.EndFigure(false);
        }

        context.DrawGeometry(null, pen, geometry);
    }

    private enum BandLine
    {
        Middle,
        Upper,
        Lower
    }

    /// <summary>
    /// Skips a point whose middle position equals the previous one, so the first or last point does
    /// not duplicate a column sample at the same spot.
    /// </summary>
    private void AppendDistinctBandPoint((Point Middle, Point Upper, Point Lower) point)
    {
        if (renderBandPoints.Count == 0 ||
            renderBandPoints[renderBandPoints.Count - 1].Middle != point.Middle)
        {
            renderBandPoints.Add(point);
        }
    }

    private static Point GetBandPoint((Point Middle, Point Upper, Point Lower) point, BandLine line)
    {
        return line switch
        {
            BandLine.Upper => point.Upper,
            BandLine.Lower => point.Lower,
            _ => point.Middle
        };
    }

    /// <summary>
    /// Reduces points to two columns per pixel, keeping each column's topmost upper-band Y and
    /// bottommost lower-band Y between the original first and last points. Sparse input, two or
    /// fewer points, a zero X span or more columns than points return the input unchanged; the
    /// reduced list is returned only if it is shorter.
    /// </summary>
    private static List<(Point Middle, Point Upper, Point Lower)> DecimateBandPoints(
        List<(Point Middle, Point Upper, Point Lower)> points,
        double width,
        List<(Point Middle, Point Upper, Point Lower)> destination)
    {
        if (!ChartPointMath.IsDataDense(points.Count, width, 2.0) || points.Count <= 2)
        {
            return points;
        }

        double minX = double.PositiveInfinity;
        double maxX = double.NegativeInfinity;
        foreach ((Point Middle, Point Upper, Point Lower) point in points)
        {
            double x = point.Middle.X;
            if (!double.IsFinite(x))
            {
                continue;
            }

            minX = Math.Min(minX, x);
            maxX = Math.Max(maxX, x);
        }

        if (!double.IsFinite(minX) || !double.IsFinite(maxX) || maxX <= minX)
        {
            return points;
        }

        int columnLimit = Math.Max(2, (int)Math.Ceiling(width * 2.0));
        if (columnLimit >= points.Count)
        {
            return points;
        }

        double[] columnLower = new double[columnLimit];
        double[] columnUpper = new double[columnLimit];
        for (int column = 0; column < columnLimit; column++)
        {
            columnLower[column] = double.PositiveInfinity;
            columnUpper[column] = double.NegativeInfinity;
        }

        double spanX = maxX - minX;
        foreach ((Point Middle, Point Upper, Point Lower) point in points)
        {
            double x = point.Middle.X;
            if (!double.IsFinite(x))
            {
                continue;
            }

            // Columns are spread over the actual X extent of the points, e.g. minX 100, maxX 300
            // and 400 columns put x 200 in column 200.
            int column = (int)((x - minX) / spanX * columnLimit);
            column = Math.Clamp(column, 0, columnLimit - 1);

            if (double.IsFinite(point.Upper.Y))
            {
                columnLower[column] = Math.Min(columnLower[column], point.Upper.Y);
            }

            if (double.IsFinite(point.Lower.Y))
            {
                columnUpper[column] = Math.Max(columnUpper[column], point.Lower.Y);
            }
        }

        destination.Clear();
        AppendDistinctDecimatedBandPoint(points[0], destination);
        for (int column = 0; column < columnLimit; column++)
        {
            if (!double.IsFinite(columnLower[column]) || !double.IsFinite(columnUpper[column]))
            {
                continue;
            }

            double columnX = minX + (column + 0.5) * spanX / columnLimit;
            double middleY = (columnLower[column] + columnUpper[column]) * 0.5;
            AppendDistinctDecimatedBandPoint((new Point(columnX, middleY), new Point(columnX, columnLower[column]), new Point(columnX, columnUpper[column])), destination);
        }
        AppendDistinctDecimatedBandPoint(points[points.Count - 1], destination);

        // Decimation can add the endpoints beside the column points, so the original list is kept
        // unless the result is strictly smaller.
        return destination.Count < points.Count ? destination : points;
    }

    /// <summary>
    /// Same duplicate rule as AppendDistinctBandPoint, comparing the middle point of the
    /// destination's last entry.
    /// </summary>
    private static void AppendDistinctDecimatedBandPoint(
        (Point Middle, Point Upper, Point Lower) point,
        List<(Point Middle, Point Upper, Point Lower)> destination)
    {
        if (destination.Count == 0 || destination[destination.Count - 1].Item1 != point.Item1)
        {
            destination.Add(point);
        }
    }
}
