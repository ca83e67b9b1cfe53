/*
 * Computes the data extent of a cartesian chart, draws its series, and maps one series to pixel
 * points. ComputeDataBounds fills one BoundsBuilder, passed by ref to helpers, from every visible
 * or indicator-targeted series. It then sums stacked series per group and category, adds indicator
 * values, and stores the result in CachedBounds, which is returned while it holds a value. The
 * Categories list and CategoryIndexMap carry over between passes; GetCategoryMap reuses the map
 * that ComputeDataBounds keeps. RenderAllSeries and GetSeriesPixelPoints take the categories and
 * ranges of that snapshot and choose Y ranges, axis, brushes and empty-point handling per series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    public partial class CartesianChart : AxisGridPlotAreaChartBase
    {
        /// <summary>
        /// Builds the categories and the X and Y ranges in three passes over the data: per-series
        /// scans, stacked group totals, then technical indicators. Every helper that takes the
        /// builder by ref updates this single accumulator.
        /// </summary>
        internal DataBounds ComputeDataBounds()
        {
            // BoundsBuilder is a value type, since a field is assigned on default directly; each
            // helper gets it by ref so its updates land in this one copy.
            var seriesBuilder = default(BoundsBuilder);
            seriesBuilder.Owner = this;

            // A cached snapshot short-circuits the whole scan, so nothing below runs or touches
            // Categories or CategoryIndexMap while CachedBounds has a value.
            if (CachedBounds.HasValue)
            {
                return CachedBounds.Value;
            }

            // Phase 5: Reusable category list — clear in place (keeps capacity) instead of allocating new
            Categories ??= new List<object>();
            // The same list instance is reused every pass and handed to the returned DataBounds;
            // clearing it empties the collection the previous snapshot was built on.
            seriesBuilder.categories = Categories;
            seriesBuilder.categories.Clear();

            // Phase 5: Reuse category map from previous frame, rebuild if count changed
            seriesBuilder.reusableCategoryMap = CategoryIndexMap;
            CategoryIndexMap = null; // recaptured at the end of this pass
            seriesBuilder.hasCategoryMap = false;

            // When the vertical axis fixes both limits, those limits seed the Y range and hasDataY
            // starts true, so an empty chart still uses the axis limits instead of the 0 to 100
            // default.
            seriesBuilder.hasExplicitPrimaryYBounds = TryGetExplicitYBounds(VerticalAxis, out var explicitMin, out var explicitMax);
            // Without explicit bounds the min and max start at opposite extremes, so the first
            // Math.Min or Math.Max always takes the first real value.
            seriesBuilder.minY = seriesBuilder.hasExplicitPrimaryYBounds ? explicitMin : double.MaxValue;
            seriesBuilder.maxY = seriesBuilder.hasExplicitPrimaryYBounds ? explicitMax : double.MinValue;
            seriesBuilder.minX = double.MaxValue;
            seriesBuilder.maxX = double.MinValue;
            seriesBuilder.useContinuousHorizontalAxis = IsHorizontalContinuous();
            seriesBuilder.hasDataY = seriesBuilder.hasExplicitPrimaryYBounds;
            seriesBuilder.hasDataX = false;
            seriesBuilder.hasVirtualGeneratedIndexCategories = false;

            IndicatorTargetSeries.Clear();
            // Build indicator target set
            if (TechnicalIndicators != null)
            {
                foreach (var indicator in TechnicalIndicators)
                {
                    if (indicator.IsVisible && indicator.TargetSeries != null)
                        IndicatorTargetSeries.Add(indicator.TargetSeries);
                }
            }

            // The branches are tried in order and the first match wins; a series that fits none of
            // them and is stacked is left to the grouping pass below.
            foreach (var series in Series2)
            {
                if (!series.IsVisible && !IndicatorTargetSeries.Contains(series))
                    continue;

                // A numeric items list is plotted by index, so X spans 0 to Count - 1; 5 items
                // give X from 0 to 4.
                if (series is Stacked100PercentBarSeries stacked100BarSeries
                    && stacked100BarSeries.ItemsSource is IList stacked100ItemsList
                    && ChartPointMath.HasNumericFirstItem(stacked100ItemsList))
                {
                    seriesBuilder.minX = Math.Min(seriesBuilder.minX, 0);
                    seriesBuilder.maxX = Math.Max(seriesBuilder.maxX, stacked100ItemsList.Count - 1);
                    seriesBuilder.hasDataX = true;

                    if (IsCategoryCountWithinLimit(stacked100ItemsList.Count))
                        EnsureCategories(stacked100ItemsList.Count, ref seriesBuilder);
                    else
                        seriesBuilder.hasVirtualGeneratedIndexCategories = true;

                    // A 100% stacked series always spans 0 to 100 unless the series reports
                    // primary Y bounds of its own.
                    if (!HasPrimaryYBounds(series, ref seriesBuilder))
                    {
                        seriesBuilder.minY = Math.Min(seriesBuilder.minY, 0);
                        seriesBuilder.maxY = Math.Max(seriesBuilder.maxY, 100);
                        seriesBuilder.hasDataY = true;
                    }
                }
                else if (series is WaterfallSeries waterfallSeriesPreScan
                    && waterfallSeriesPreScan.ItemsSource is IList waterfallItemsList
                    && ChartPointMath.HasNumericFirstItem(waterfallItemsList))
                {
                    // Waterfall: include the running total in the Y range
                    seriesBuilder.minX = Math.Min(seriesBuilder.minX, 0);
                    seriesBuilder.maxX = Math.Max(seriesBuilder.maxX, waterfallItemsList.Count - 1);
                    seriesBuilder.hasDataX = true;

                    if (IsCategoryCountWithinLimit(waterfallItemsList.Count))
                        EnsureCategories(waterfallItemsList.Count, ref seriesBuilder);
                    else
                        seriesBuilder.hasVirtualGeneratedIndexCategories = true;

                    if (!HasPrimaryYBounds(series, ref seriesBuilder))
                    {
                        // Each bar ends at the running total, so the range covers every partial
                        // sum plus the zero start: values 5, -8, 2 give totals 5, -3, -1 and a Y
                        // range of -3 to 5.
                        var runningTotal = 0.0;
                        IncludeYValue(waterfallSeriesPreScan, 0.0, ref seriesBuilder); // start value (0)
                        for (int i = 0; i < waterfallItemsList.Count; i++)
                        {
                            // Items that do not read as numbers add nothing to the total and are
                            // skipped.
                            if (ChartPointMath.TryGetNumber(waterfallItemsList, i, out var wfVal))
                            {
                                runningTotal += wfVal;
                                IncludeYValue(waterfallSeriesPreScan, runningTotal, ref seriesBuilder);
                            }
                        }
                    }
                }
                else if (series is MovingAverageSeries maSeries
                         && maSeries.TryGetValueRange(
                                !HasPrimaryYBounds(series, ref seriesBuilder),
                                out var maCount,
                                out var maMin,
                                out var maMax,
                                out var hasMaBounds))
                {
                    // X is extended from the count the moving average reported, not from its items
                    // list.
                    ExtendXRangeForCount(maCount, ref seriesBuilder);
                    if (hasMaBounds && !HasPrimaryYBounds(series, ref seriesBuilder))
                    {
                        seriesBuilder.minY = Math.Min(seriesBuilder.minY, maMin);
                        seriesBuilder.maxY = Math.Max(seriesBuilder.maxY, maMax);
                        seriesBuilder.hasDataY = true;
                    }
                }
                else if (IsLineLikeSeries(series) && series.ItemsSource is IList simpleNumericItemsSource
                         && ChartPointMath.HasNumericFirstItem(simpleNumericItemsSource))
                {
                    seriesBuilder.minX = Math.Min(seriesBuilder.minX, 0);
                    seriesBuilder.maxX = Math.Max(seriesBuilder.maxX, simpleNumericItemsSource.Count - 1);
                    seriesBuilder.hasDataX = true;

                    if (IsCategoryCountWithinLimit(simpleNumericItemsSource.Count))
                        EnsureCategories(simpleNumericItemsSource.Count, ref seriesBuilder);
                    else
                        seriesBuilder.hasVirtualGeneratedIndexCategories = true;

                    // With primary Y bounds only the X range and categories count; continue skips
                    // the value scan and goes to the next series.
                    if (HasPrimaryYBounds(series, ref seriesBuilder))
                    {
                        continue;
                    }

                    // The typed lists and arrays are read directly; NaN and infinities are dropped
                    // for double and float, while int values are always finite and are all
                    // included.
                    if (simpleNumericItemsSource is List<double> indexedDoubleList)
                    {
                        foreach (var val in indexedDoubleList)
                        {
                            if (!double.IsNaN(val) && !double.IsInfinity(val))
                                IncludeYValue(series, val, ref seriesBuilder);
                        }
                    }
                    else if (simpleNumericItemsSource is double[] indexedDoubleArray)
                    {
                        foreach (var val in indexedDoubleArray)
                        {
                            if (!double.IsNaN(val) && !double.IsInfinity(val))
                                IncludeYValue(series, val, ref seriesBuilder);
                        }
                    }
                    else if (simpleNumericItemsSource is List<float> indexedFloatList)
                    {
                        foreach (var val in indexedFloatList)
                        {
                            if (!float.IsNaN(val) && !float.IsInfinity(val))
                                IncludeYValue(series, val, ref seriesBuilder);
                        }
                    }
                    else if (simpleNumericItemsSource is float[] indexedFloatArray)
                    {
                        foreach (var val in indexedFloatArray)
                        {
                            if (!float.IsNaN(val) && !float.IsInfinity(val))
                                IncludeYValue(series, val, ref seriesBuilder);
                        }
                    }
                    else if (simpleNumericItemsSource is List<int> indexedIntList)
                    {
                        foreach (var val in indexedIntList)
                            IncludeYValue(series, val, ref seriesBuilder);
                    }
                    else if (simpleNumericItemsSource is int[] indexedIntArray)
                    {
                        foreach (var val in indexedIntArray)
                            IncludeYValue(series, val, ref seriesBuilder);
                    }
                    else
                    {
                        // Any other list goes through TryGetNumber per index, which also skips
                        // items that are not numbers.
                        for (int i = 0; i < simpleNumericItemsSource.Count; i++)
                        {
                            if (ChartPointMath.TryGetNumber(simpleNumericItemsSource, i, out var val))
                                IncludeYValue(series, val, ref seriesBuilder);
                        }
                    }
                }
                else if (series is HiloSeries hiloSeries)
                {
                    // When UpdateHiloBounds returns true the per-point scan below is skipped.
                    if (!UpdateHiloBounds(hiloSeries, ref seriesBuilder))
                    {
                        foreach (var (categoryValue, high, low, _) in hiloSeries.GetHiloDataPoints())
                        {
                            // Here y and x both hold Y values, the high and the low; a point
                            // counts only if both are finite, and its category is registered and
                            // placed on X.
                            var y = high;
                            var x = low;
                            if (double.IsFinite(y) && double.IsFinite(x))
                            {
                                RegisterCategory(categoryValue, ref seriesBuilder);
                                IncludeCategoryX(categoryValue, ref seriesBuilder);
                                IncludeYRange(series, x, y, ref seriesBuilder);
                            }
                        }
                    }
                }
                else if (series is RangeBarSeries rangeBarSeries)
                {
                    // Same pattern: a true result from UpdateRangeBarBounds makes the point loop
                    // unnecessary.
                    if (!UpdateRangeBarBounds(rangeBarSeries, ref seriesBuilder))
                    {
                        foreach (var point in rangeBarSeries.GetRangeDataPoints())
                        {
                            // Both tuple values are Y values; the pair must be finite before the
                            // category and the range are recorded.
                            var (categoryValue, y, x) = point;
                            if (double.IsFinite(y) && double.IsFinite(x))
                            {
                                RegisterCategory(categoryValue, ref seriesBuilder);
                                IncludeCategoryX(categoryValue, ref seriesBuilder);
                                IncludeYRange(series, y, x, ref seriesBuilder);
                            }
                        }
                    }
                }
                else if (series is BoxPlotSeries boxPlotSeries)
                {
                    // BoxPlot points are skipped unless all their values are finite, and the range
                    // runs from the point's Min to its Max.
                    if (!UpdateBoxPlotBounds(boxPlotSeries, ref seriesBuilder))
                    {
                        foreach (var point in boxPlotSeries.GetBoxPlotDataPoints())
                        {
                            if (!point.HasFiniteValues)
                                continue;

                            RegisterCategory(point.Category, ref seriesBuilder);
                            IncludeCategoryX(point.Category, ref seriesBuilder);
                            IncludeYRange(series, point.Min, point.Max, ref seriesBuilder);
                        }
                    }
                }
                else if (series is AreaRangeSeries areaRangeSeries)
                {
                    // AreaRange takes the span between high and low per category once
                    // UpdateAreaRangeBounds declines to supply bounds.
                    if (!UpdateAreaRangeBounds(areaRangeSeries, ref seriesBuilder))
                    {
                        foreach (var point in areaRangeSeries.GetAreaRangeDataPoints())
                        {
                            var (categoryValue, high, low) = point;
                            if (double.IsFinite(high) && double.IsFinite(low))
                            {
                                RegisterCategory(categoryValue, ref seriesBuilder);
                                IncludeCategoryX(categoryValue, ref seriesBuilder);
                                IncludeYRange(series, high, low, ref seriesBuilder);
                            }
                        }
                    }
                }
                else if (series is ErrorBarSeries errorBarSeries)
                {
                    if (!UpdateErrorBarBounds(errorBarSeries, ref seriesBuilder))
                    {
                        foreach (var point in errorBarSeries.GetErrorBarDataPoints())
                        {
                            // A non-finite centre value drops the point, including its category.
                            if (!double.IsFinite(point.Value))
                                continue;

                            RegisterCategory(point.Category, ref seriesBuilder);
                            IncludeCategoryX(point.Category, ref seriesBuilder);
                            var y = point.Value;
                            var x = point.Value;
                            // Each enabled error side widens the range; Value 10 with LowError 2
                            // and HighError 3 and both modes on gives 8 to 13. Math.Min and
                            // Math.Max keep the value itself inside the range.
                            if ((errorBarSeries.ErrorMode & ErrorBarMode.Low) == ErrorBarMode.Low)
                                y = Math.Min(y, point.Value - point.LowError);
                            if ((errorBarSeries.ErrorMode & ErrorBarMode.High) == ErrorBarMode.High)
                                x = Math.Max(x, point.Value + point.HighError);

                            IncludeYRange(series, y, x, ref seriesBuilder);
                        }
                    }
                }
                else if (series is FinancialSeries financialSeries)
                {
                    foreach (var point in financialSeries.GetFinancialPoints())
                    {
                        if (!point.HasFiniteValues)
                            continue;

                        // A default Date is not registered as a category but is still passed to
                        // IncludeCategoryX.
                        if (point.Date != default)
                            RegisterCategory(point.Date, ref seriesBuilder);
                        IncludeCategoryX(point.Date, ref seriesBuilder);
                        IncludeYRange(series, point.Low, point.High, ref seriesBuilder);
                    }
                }
                else if (series is not StackedAreaSeries && series is not StackedBarSeries)
                {
                    foreach (var point in series.GetDataPoints())
                    {
                        var (categoryValue, yValue) = point;
                        RegisterCategory(categoryValue, ref seriesBuilder);
                        IncludeCategoryX(categoryValue, ref seriesBuilder);
                        IncludeYValue(series, yValue, ref seriesBuilder);
                    }
                }
            }

            // Phase 4: Separate stacked series by stack group and compute cumulative ranges
            var stackedAreaSeriesByGroup = new Dictionary<string, List<StackedAreaSeries>>();
            var stackedBarSeriesByGroup = new Dictionary<string, List<StackedBarSeries>>();

            foreach (var series in Series2)
            {
                if (series is StackedAreaSeries stackedAreaSeries)
                {
                    var group = stackedAreaSeries.StackGroup ?? "default";
                    if (!stackedAreaSeriesByGroup.TryGetValue(group, out var list))
                    {
                        list = new List<StackedAreaSeries>();
                        stackedAreaSeriesByGroup[group] = list;
                    }
                    list.Add(stackedAreaSeries);
                }
                else if (series is StackedBarSeries stackedBarSeries)
                {
                    var group = stackedBarSeries.StackGroup ?? "default";
                    if (!stackedBarSeriesByGroup.TryGetValue(group, out var list))
                    {
                        list = new List<StackedBarSeries>();
                        stackedBarSeriesByGroup[group] = list;
                    }
                    list.Add(stackedBarSeries);
                }
            }

            // Phase 4: Process stacked groups
            if (stackedAreaSeriesByGroup.Count > 0)
            {
                // Calculate cumulative ranges per group (StackedArea)
                foreach (var groupList in stackedAreaSeriesByGroup.Values)
                {
                    // Reset the per-category cumulative sums for this group
                    StackedTotals.Clear();

                    foreach (var series in groupList)
                    {
                        // Only visible series on the primary Y axis add to the totals.
                        if (!series.IsVisible || !IsPrimaryYAxisSeries(series, ref seriesBuilder))
                            continue;

                        foreach (var point in series.GetDataPoints())
                        {
                            var (categoryValue, yValue) = point;

                            // Points with a null category are skipped entirely, including category
                            // registration.
                            if (categoryValue is not null)
                            {
                                RegisterCategory(categoryValue, ref seriesBuilder);
                                IncludeCategoryX(categoryValue, ref seriesBuilder);

                                if (double.IsFinite(yValue))
                                {
                                    // Totals are per category across the group: series with 3 and
                                    // 4 at category A give a total of 7.
                                    if (!StackedTotals.ContainsKey(categoryValue))
                                        StackedTotals[categoryValue] = 0;

                                    StackedTotals[categoryValue] += yValue;
                                }
                            }
                        }
                    }

                    // Update MaxY with the maximum cumulative sum
                    if (!seriesBuilder.hasExplicitPrimaryYBounds)
                    {
                        // For areas the minimum is only pulled down to 0; a negative total raises
                        // no lower bound here.
                        foreach (var cumulativeValue in StackedTotals.Values)
                        {
                            seriesBuilder.maxY = Math.Max(seriesBuilder.maxY, cumulativeValue);
                            seriesBuilder.minY = Math.Min(seriesBuilder.minY, 0);
                            seriesBuilder.hasDataY = true;
                        }
                    }
                }
            }

            if (stackedBarSeriesByGroup.Count > 0)
            {
                // Process StackedBar groups
                foreach (var groupList in stackedBarSeriesByGroup.Values)
                {
                    // When AccumulateStackedBarBounds returns true the group is already counted
                    // and the manual sum is skipped.
                    if (AccumulateStackedBarBounds(groupList, ref seriesBuilder))
                        continue;

                    StackedTotals.Clear();

                    foreach (var series in groupList)
                    {
                        if (!series.IsVisible || !IsPrimaryYAxisSeries(series, ref seriesBuilder))
                            continue;

                        foreach (var point in series.GetDataPoints())
                        {
                            var (categoryValue, yValue) = point;

                            if (categoryValue is not null)
                            {
                                RegisterCategory(categoryValue, ref seriesBuilder);
                                IncludeCategoryX(categoryValue, ref seriesBuilder);

                                if (double.IsFinite(yValue))
                                {
                                    if (!StackedTotals.ContainsKey(categoryValue))
                                        StackedTotals[categoryValue] = 0;

                                    StackedTotals[categoryValue] += yValue;
                                }
                            }
                        }
                    }

                    if (!seriesBuilder.hasExplicitPrimaryYBounds)
                    {
                        foreach (var cumulativeValue in StackedTotals.Values)
                        {
                            seriesBuilder.maxY = Math.Max(seriesBuilder.maxY, cumulativeValue);
                            // Unlike areas, bar totals below zero lower the minimum: totals of 6
                            // and -5 give a Y range of -5 to 6.
                            seriesBuilder.minY = Math.Min(seriesBuilder.minY, Math.Min(0, cumulativeValue));
                            seriesBuilder.hasDataY = true;
                        }
                    }
                }
            }

            // Scan technical indicators for Y-bounds (ensures axis renders indicator data)
            if (TechnicalIndicators != null)
            {
                foreach (var indicator in TechnicalIndicators)
                {
                    if (!indicator.IsVisible)
                        continue;

                    var targetSeries = indicator.TargetSeries;
                    // An indicator whose target sits on another Y axis is skipped; one with no
                    // target is always counted.
                    if (targetSeries != null && !IsPrimaryYAxisSeries(targetSeries, ref seriesBuilder))
                        continue;

                    if (!seriesBuilder.hasExplicitPrimaryYBounds)
                    {
                        foreach (var val in indicator.GetValuesForBounds())
                        {
                            if (double.IsFinite(val))
                            {
                                seriesBuilder.minY = Math.Min(seriesBuilder.minY, val);
                                seriesBuilder.maxY = Math.Max(seriesBuilder.maxY, val);
                                seriesBuilder.hasDataY = true;
                            }
                        }
                    }
                }
            }

            // Any collected X range counts as X data
            if (seriesBuilder.minX != double.MaxValue && seriesBuilder.maxX != double.MinValue)
            {
                seriesBuilder.hasDataX = true;
            }

            // On a category axis the X range spans the collected categories
            if (seriesBuilder.categories.Count > 0 && !seriesBuilder.useContinuousHorizontalAxis && !seriesBuilder.hasVirtualGeneratedIndexCategories)
            {
                seriesBuilder.minX = 0;
                seriesBuilder.maxX = Math.Max(0, seriesBuilder.categories.Count - 1);
                seriesBuilder.hasDataX = true;
            }

            // Phase 5: Preserve category map for next frame reuse
            CategoryIndexMap = seriesBuilder.hasCategoryMap ? seriesBuilder.reusableCategoryMap : null;

            // Without Y data the range falls back to 0 to 100, and likewise for X; the last
            // argument tells whether any data, X, Y or a category, was found.
            var snapshot = new DataBounds(
                seriesBuilder.categories,
                seriesBuilder.hasDataY ? seriesBuilder.minY : 0,
                seriesBuilder.hasDataY ? seriesBuilder.maxY : 100,
                seriesBuilder.hasDataX ? seriesBuilder.minX : 0,
                seriesBuilder.hasDataX ? seriesBuilder.maxX : 100,
                seriesBuilder.hasDataX || seriesBuilder.hasDataY || seriesBuilder.categories.Count > 0);
            CachedBounds = snapshot;
            return snapshot;
        }

        /// <summary>
        /// Caps how many index categories are generated for plain numeric lists; longer lists use
        /// virtual index categories.
        /// </summary>
        private static bool IsCategoryCountWithinLimit(int itemCount)
        {
            return itemCount <= 10000;
        }

        /// <summary>
        /// Fixed Y bounds count only when both limits are set, both are finite and the maximum is
        /// strictly above the minimum; any other axis or case returns false with 0 and 0.
        /// </summary>
        private static bool TryGetExplicitYBounds(ChartAxis? axis, out double minimum, out double maximum)
        {
            switch (axis)
            {
                case NumericalAxis numerical:
                    if (numerical.Minimum is double axisMinimum && numerical.Maximum is double axisMaximum
                        && double.IsFinite(axisMinimum) && double.IsFinite(axisMaximum) && axisMaximum > axisMinimum)
                    {
                        minimum = axisMinimum;
                        maximum = axisMaximum;
                        return true;
                    }
                    break;

                case LogarithmicAxis logarithmic:
                    if (logarithmic.Minimum is double logValue1 && logarithmic.Maximum is double logValue2
                        && double.IsFinite(logValue1) && double.IsFinite(logValue2) && logValue2 > logValue1)
                    {
                        minimum = logValue1;
                        maximum = logValue2;
                        return true;
                    }
                    break;
            }

            minimum = 0;
            maximum = 0;
            return false;
        }

        /// <summary>
        /// Draws each visible series with its own brushes, Y range, opacity and vertical axis, then
        /// its trendlines. The secondary range applies only when a secondary axis exists.
        /// </summary>
        private void RenderAllSeries(
            DrawingContext context,
            Rect plotArea,
            List<object> categories,
            double minY,
            double maxY,
            double minX = 0,
            double maxX = 0,
            double secondaryMinY = 0,
            double secondaryMaxY = 100)
        {
            // Already have categories from snapshot
            var categoryIndexMap = GetCategoryMap(categories);

            // Clip series to the plot area when the visible range is overridden
            var hasRangeOverride = MinXOverride.HasValue || MaxXOverride.HasValue
                || MinYOverride.HasValue || MaxYOverride.HasValue;
            // Hidden series still advance the index, so the palette brush a series gets does not
            // change when others are hidden.
            var seriesRenderIndex = 0;
            SeriesRenderIndex = 0;

            // Reset the per-frame render cache
            RenderCache.Clear();

            foreach (var series in Series2)
            {
                if (!series.IsVisible)
                {
                    seriesRenderIndex++;
                    continue;
                }

                // Get series rendering properties
                IBrush? seriesFill = series.Fill ?? GetSeriesBrush(seriesRenderIndex);
                // Without an explicit stroke the stroke uses the fill, which itself falls back to
                // the palette brush.
                IBrush? seriesStroke = series.Stroke ?? seriesFill;
                var seriesMinY = minY;
                var seriesMaxY = maxY;
                // Series on the secondary position use the secondary range only if
                // SecondaryVerticalAxis is set; otherwise they share the primary range.
                if (series.YAxisPosition == YAxisPosition.Secondary && SecondaryVerticalAxis != null)
                {
                    seriesMinY = secondaryMinY;
                    seriesMaxY = secondaryMaxY;
                }

                // Compute highlight dim opacity for this series
                var highlightDimOpacity = series.IsHighlightEnabled ? GetHighlightDimOpacity(series) : 1.0;
                // Opacity is pushed only when the dim factor is below 0.999; both using
                // declarations pop at the end of each iteration, clip first, then opacity.
                using var highlightOpacityState = highlightDimOpacity < 0.999
                    ? context.PushOpacity(highlightDimOpacity)
                    : default(DrawingContext.PushedState);
                using IDisposable? clipScope = hasRangeOverride ? context.PushClip(plotArea) : null;

                var renderContext = new SeriesRenderContext(context, plotArea, categories, categoryIndexMap,
                    seriesMinY, seriesMaxY, seriesFill, seriesStroke,
                    minX, maxX, seriesRenderIndex, this);

                // ActiveVerticalAxis is switched while this series renders and restored in
                // finally, so an exception from RenderSeries does not leave the secondary axis
                // active.
                var previousAxis = ActiveVerticalAxis;
                ActiveVerticalAxis = series.YAxisPosition == YAxisPosition.Secondary && SecondaryVerticalAxis != null
                    ? SecondaryVerticalAxis
                    : VerticalAxis;
                try
                {
                    series.RenderSeries(in renderContext);
                    DrawTrendlines(context, plotArea, series, categories, categoryIndexMap, seriesMinY, seriesMaxY, minX, maxX);
                }
                finally
                {
                    ActiveVerticalAxis = previousAxis;
                }

                seriesRenderIndex++;
            }
        }

        /// <summary>
        /// Returns the category-to-index map. An empty category list gets the shared empty map, and
        /// a cached map is reused whenever its count equals the list's count.
        /// </summary>
        internal Dictionary<object, int> GetCategoryMap(List<object> categories)
        {
            if (categories.Count == 0)
            {
                EmptyCategoryMap.Clear();
                return EmptyCategoryMap;
            }
            // Phase 5: Incremental map — if cached map has matching count, reuse it
            if (CategoryIndexMap is not null && CategoryIndexMap.Count == categories.Count)
                return CategoryIndexMap;

            // Index sequences need no map
            if (IsIndexSequence(categories))
            {
                EmptyCategoryMap.Clear();
                return EmptyCategoryMap;
            }

            var map = new Dictionary<object, int>(categories.Count);
            // A duplicate category keeps the index of its last occurrence, since the indexer
            // overwrites.
            for (int i = 0; i < categories.Count; i++)
                map[categories[i]] = i;

            // The new map is cached for the next call; ComputeDataBounds takes it over at the
            // start of its next pass.
            CategoryIndexMap = map;
            return map;
        }

        /// <summary>
        /// Maps a series to pixel points, using a dense fast path when it can, else one of two
        /// paths chosen by EmptyPointMode. On a continuous X axis, points are thinned while
        /// collected and decimated again unless animation values are cached.
        /// </summary>
        internal List<global::Avalonia.Point> GetSeriesPixelPoints(
            Rect plotArea,
            CartesianSeries series,
            List<object> categories,
            double minValue,
            double maxValue,
            Dictionary<object, int>? categoryIndexByText = null,
            double minX = 0,
            double maxX = 0)
        {
            double axisMin = minValue;
            double axisMax = maxValue;
            var isContinuousHorizontalAxis = CanPlotContinuous(series);
            // Zoom narrows minX and maxX before any slot or position is derived, so all positions
            // below are relative to the zoomed range.
            ApplyZoomToRanges(isContinuousHorizontalAxis, ref minX, ref maxX);

            // Resolve slot count from the visible X range, the categories or the item count.
            var itemsCount = ChartBase.GetKnownEnumerableCount(series.ItemsSource);
            // Category slots come from the visible X range first (0 to 9 gives 10), then from the
            // category count, then from the item count; a continuous axis uses no slots.
            double slotCount = isContinuousHorizontalAxis
                ? 0
                : maxX > minX
                    ? Math.Max(1, maxX - minX + 1)
                    : categories.Count > 0
                        ? categories.Count
                        : itemsCount;

            // Each category gets an equal share of the width: 500 pixels over 10 slots is 50 per
            // slot.
            var slotWidth = isContinuousHorizontalAxis || slotCount <= 0
                ? 0
                : plotArea.Width / slotCount;

            if (!isContinuousHorizontalAxis && categoryIndexByText is null)
            {
                categoryIndexByText = GetCategoryMap(categories);
            }

            var left = plotArea.Left;
            var bottom = plotArea.Bottom;
            var emptyPointMode = series.EmptyPointMode;

            // Dense numeric data on a category axis takes the fast line path, but not while
            // animation values are cached, since that path does not interpolate them.
            if (!isContinuousHorizontalAxis && !series.HasCachedPoints
                && ChartPointMath.IsDataDense((int)slotCount, plotArea.Width, 2d)
                && series.ItemsSource is IList doubleItemsSource && doubleItemsSource.Count > 0
                && doubleItemsSource[0] is double or float or int or decimal
                && ChartPointMath.HasFiniteRange(doubleItemsSource, plotArea.Width, slotWidth, minX))
            {
                var fastPoints = ChartPointMath.CreateLinePoints(
                    doubleItemsSource,
                    plotArea.Width,
                    left,
                    bottom,
                    plotArea.Height,
                    slotWidth,
                    minX,
                    axisMin,
                    axisMax,
                    2d,
                    value => ValueToNormalizedPosition(value, axisMin, axisMax));
                // A null result from CreateLinePoints falls through to the general paths below.
                if (fastPoints != null)
                {
                    SetDecimatedPointCount(doubleItemsSource.Count);
                    return fastPoints;
                }
            }

            // Default and Gap modes convert each point as it is read; default turns NaN into 0,
            // while Gap keeps NaN so the pixel Y is NaN and marks a break.
            if (emptyPointMode == default(EmptyPointMode) || emptyPointMode == EmptyPointMode.Gap)
            {
                // Initial capacity is the category count held between 16 and 10000.
                var gapPoints = new List<global::Avalonia.Point>(Math.Min(Math.Max(categories.Count, 16), 10000));
                global::Avalonia.Point? gapChunkEnd = null;
                var gapChunkStartX = double.NaN;
                var gapChunkStarted = false;
                foreach (var (categoryValue, yValue) in series.GetDataPoints())
                {
                    double xValue = double.NaN;
                    double xPos;
                    if (isContinuousHorizontalAxis)
                    {
                        // Points whose X value cannot be resolved on the continuous axis are
                        // dropped.
                        if (!TryGetPlotValue(categoryValue, categoryIndexByText, minX, maxX, isContinuousHorizontalAxis, out xValue, false))
                            continue;

                        xPos = plotArea.Left + HorizontalValueToNormalizedPosition(xValue, minX, maxX) * plotArea.Width;
                    }
                    else if (!TryGetScreenX(plotArea, categoryValue, categoryIndexByText, minX, maxX, isContinuousHorizontalAxis, out xPos, true))
                    {
                        continue;
                    }

                    // During animation the value moves from the cached one toward the new one: 10
                    // to 20 at progress 0.25 gives 12.5.
                    var y = yValue;
                    // Phase 6.1: Series animation interpolation from previous value
                    if (series.HasCachedPoints && categoryValue is not null && series.CachedValues.TryGetValue(categoryValue, out var previousAnimatedValue))
                        y = previousAnimatedValue + (yValue - previousAnimatedValue) * series.AnimationProgress;
                    // Infinity is always treated as missing, whatever the mode.
                    if (double.IsInfinity(y))
                        y = double.NaN;
                    else if (double.IsNaN(y) && emptyPointMode == default(EmptyPointMode))
                        y = 0;
                    // Pixel Y counts up from the bottom: normalized 0.5 on a 200-pixel plot whose
                    // bottom is at 300 gives 200.
                    var adjustedY = !double.IsFinite(y)
                        ? double.NaN
                        : bottom - ValueToNormalizedPosition(y, axisMin, axisMax) * plotArea.Height;
                    var gapPoint = new global::Avalonia.Point(xPos, adjustedY);
                    if (isContinuousHorizontalAxis)
                    {
                        AddWithDecimation(
                            gapPoints,
                            gapPoint,
                            xValue,
                            minX,
                            maxX,
                            ref gapChunkEnd,
                            ref gapChunkStartX,
                            ref gapChunkStarted);
                    }
                    else
                    {
                        gapPoints.Add(gapPoint);
                    }
                }
                List<global::Avalonia.Point> resultPoints;
                if (isContinuousHorizontalAxis && !series.HasCachedPoints)
                {
                    var beforeCount = gapPoints.Count;
                    // Decimation reduces to roughly what the width can show; the count before it
                    // is recorded.
                    resultPoints = Decimate(gapPoints, plotArea.Width, p => p.X, new Func<global::Avalonia.Point, double>[] { p => p.Y });
                    SetDecimatedPointCount(beforeCount);
                }
                else
                {
                    SetDecimatedPointCount(gapPoints.Count);
                    resultPoints = gapPoints;
                }
                return resultPoints;
            }

            // Zero / Average / Interpolate: collect raw values first, then resolve empty points
            var scratchList = new List<(double xPos, double yValue)>(Math.Min(Math.Max(categories.Count, 16), 10000));
            (double xPos, double yValue)? scratchChunkEnd = null;
            var scratchChunkStartX = double.NaN;
            var scratchChunkStarted = false;
            foreach (var (categoryValue, yValue) in series.GetDataPoints())
            {
                // On a category axis the last argument is true, unlike the continuous case.
                if (!TryGetPlotValue(categoryValue, categoryIndexByText, minX, maxX, isContinuousHorizontalAxis, out var xValue, !isContinuousHorizontalAxis))
                    continue;

                var y = yValue;
                // Phase 6.1: Series animation interpolation
                if (series.HasCachedPoints && categoryValue is not null && series.CachedValues.TryGetValue(categoryValue, out var previousAnimatedValue))
                    y = previousAnimatedValue + (yValue - previousAnimatedValue) * series.AnimationProgress;

                var entry = (xValue, y);
                if (isContinuousHorizontalAxis)
                {
                    AddWithDecimation(
                        scratchList,
                        entry,
                        xValue,
                        minX,
                        maxX,
                        ref scratchChunkEnd,
                        ref scratchChunkStartX,
                        ref scratchChunkStarted);
                }
                else
                {
                    scratchList.Add(entry);
                }
            }

            var resultList = new List<global::Avalonia.Point>(scratchList.Count);
            for (int si = 0; si < scratchList.Count; si++)
            {
                var (xValue, rawYValue) = scratchList[si];
                var yValue = rawYValue;

                // Infinity becomes NaN and then stays NaN, so it yields a NaN pixel Y and is never
                // resolved by the mode.
                if (double.IsInfinity(yValue))
                    yValue = double.NaN;
                else if (double.IsNaN(yValue))
                {
                    switch (emptyPointMode)
                    {
                        // Interpolate drops the missing point, so the line runs straight between
                        // its finite neighbours.
                        case EmptyPointMode.Interpolate:
                            continue;
                        case EmptyPointMode.Zero:
                            yValue = 0;
                            break;
                        // Average takes the nearest finite value on each side: 4 before and 8
                        // after give 6; a single side gives its value; none gives 0. The variable
                        // sum holds only the previous value.
                        case EmptyPointMode.Average:
                            double sum = 0;
                            bool hasPrev = false;
                            for (int i = si - 1; i >= 0; i--)
                            {
                                var v = scratchList[i].yValue;
                                if (double.IsFinite(v))
                                {
                                    sum = v;
                                    hasPrev = true;
                                    break;
                                }
                            }
                            double nextSum = 0;
                            bool hasNext = false;
                            for (int i = si + 1; i < scratchList.Count; i++)
                            {
                                var v = scratchList[i].yValue;
                                if (double.IsFinite(v))
                                {
                                    nextSum = v;
                                    hasNext = true;
                                    break;
                                }
                            }
                            yValue = hasPrev && hasNext ? (sum + nextSum) / 2 :
                                        hasPrev ? sum :
                                        hasNext ? nextSum : 0;
                            break;
                    }
                }
                // Category positions sit at slot centres: xValue 2, minX 0, slot width 50 and left
                // 10 give 135.
                var xPosition = isContinuousHorizontalAxis
                    ? plotArea.Left + HorizontalValueToNormalizedPosition(xValue, minX, maxX) * plotArea.Width
                    : left + (xValue - minX + 0.5) * slotWidth;
                var adjustedY = !double.IsFinite(yValue)
                    ? double.NaN
                    : bottom - ValueToNormalizedPosition(yValue, axisMin, axisMax) * plotArea.Height;
                resultList.Add(new global::Avalonia.Point(xPosition, adjustedY));
            }

            // As in the gap path, continuous series are decimated unless animation values are
            // cached, and the count before decimation is recorded.
            if (isContinuousHorizontalAxis && !series.HasCachedPoints)
            {
                var beforeCount = resultList.Count;
                var cullResult = Decimate(resultList, plotArea.Width, p => p.X, new Func<global::Avalonia.Point, double>[] { p => p.Y });
                SetDecimatedPointCount(beforeCount);
                return cullResult;
            }

            SetDecimatedPointCount(resultList.Count);
            return resultList;
        }
    }
}
