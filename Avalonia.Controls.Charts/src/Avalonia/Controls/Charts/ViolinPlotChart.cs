/*
 * Draws a violin plot: one vertical violin per category, whose outline is a Gaussian kernel
 * density estimate of that category's values, with an optional quartile box and median line on
 * top. Each item in ItemsSource supplies a category label through CategoryPath and a collection of
 * numbers through ValuesPath. Render calls CalculateData only when a property or collection change
 * has set _needsRecalculation, when the size has changed, or when no cache exists. CalculateData
 * fills the shared value range and the per-category density and quartile cache, which Render then
 * maps into pixels. Hit regions for tooltips are rebuilt on every render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls.Charts
{
    public class ViolinPlotChart : AxisChartBase
    {
        /// <summary>
        /// Set by the property and collection change handlers and cleared by Render after
        /// CalculateData runs, so density and quartiles are not recomputed on every frame.
        /// </summary>
        private bool _needsRecalculation = true;
        /// <summary>
        /// One entry per accepted data item, in ItemsSource order: the raw values, the 50-point
        /// density curve, the quartiles (left at zero when there are fewer than five values) and
        /// the source item for hit regions. Null when no item yields data.
        /// </summary>
        private List<(string category, double[] values, (double value, double density)[] kde, double q1, double median, double q3, object? dataItem)>? _cachedData;
        /// <summary>
        /// Padded value bounds shared by every category, so all violins use the same vertical
        /// scale. They are only meaningful while _cachedData is non-null.
        /// </summary>
        private double _cachedMinValue;
        private double _cachedMaxValue;
        private double _cachedRange;
        /// <summary>
        /// Size used for the last CalculateData call; a different size forces recalculation.
        /// </summary>
        private Size _lastSize;

        public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<ViolinPlotChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

        public static readonly StyledProperty<string?> CategoryPathProperty =
            AvaloniaProperty.Register<ViolinPlotChart, string?>(nameof(CategoryPath));

        public static readonly StyledProperty<string?> ValuesPathProperty =
            AvaloniaProperty.Register<ViolinPlotChart, string?>(nameof(ValuesPath));

        public static readonly StyledProperty<bool> ShowBoxPlotProperty =
            AvaloniaProperty.Register<ViolinPlotChart, bool>(nameof(ShowBoxPlot), true);

        public static readonly StyledProperty<bool> ShowMedianProperty =
            AvaloniaProperty.Register<ViolinPlotChart, bool>(nameof(ShowMedian), true);

        public static readonly StyledProperty<double> ViolinWidthProperty =
            AvaloniaProperty.Register<ViolinPlotChart, double>(nameof(ViolinWidth), 0.8);

        public static readonly StyledProperty<IBrush?> FillProperty =
            AvaloniaProperty.Register<ViolinPlotChart, IBrush?>(nameof(Fill));

        public static readonly StyledProperty<IBrush?> StrokeProperty =
            AvaloniaProperty.Register<ViolinPlotChart, IBrush?>(nameof(Stroke));

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<ViolinPlotChart, double>(nameof(StrokeThickness), 1.5);

        static ViolinPlotChart()
        {
            AffectsRender<ViolinPlotChart>(
                ItemsSourceProperty,
                CategoryPathProperty,
                ValuesPathProperty,
                ShowBoxPlotProperty,
                ShowMedianProperty,
                ViolinWidthProperty,
                FillProperty,
                StrokeProperty,
                StrokeThicknessProperty);

            // Moves the collection-changed subscription from the old source to the new one, so a
            // replaced collection no longer triggers redraws, then restarts the entry animation.
            ItemsSourceProperty.Changed.AddClassHandler<ViolinPlotChart>((x, e) =>
            {
                x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnItemsSourceCollectionChanged);
                x._needsRecalculation = true;
                x.ReplayAnimation();
            });

            // These handlers only mark the cache as stale; AffectsRender already schedules the
            // redraw that rebuilds it.
            CategoryPathProperty.Changed.AddClassHandler<ViolinPlotChart>((x, _) => x._needsRecalculation = true);
            ValuesPathProperty.Changed.AddClassHandler<ViolinPlotChart>((x, _) => x._needsRecalculation = true);
        }

        /// <summary>
        /// Any add, remove or reset invalidates the whole cache, because the shared value range,
        /// and with it every category's curve, can change.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _needsRecalculation = true;
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // Passes null as the old value because the detached state holds no subscription. The
            // forced recalculation picks up any changes made while detached.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
            _needsRecalculation = true;
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes before the base detach runs, the reverse of the attach order.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        protected override Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new ViolinPlotChartAutomationPeer(this);
        }

        public System.Collections.IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? CategoryPath
        {
            get => GetValue(CategoryPathProperty);
            set => SetValue(CategoryPathProperty, value);
        }

        public string? ValuesPath
        {
            get => GetValue(ValuesPathProperty);
            set => SetValue(ValuesPathProperty, value);
        }

        public bool ShowBoxPlot
        {
            get => GetValue(ShowBoxPlotProperty);
            set => SetValue(ShowBoxPlotProperty, value);
        }

        public bool ShowMedian
        {
            get => GetValue(ShowMedianProperty);
            set => SetValue(ShowMedianProperty, value);
        }

        public double ViolinWidth
        {
            get => GetValue(ViolinWidthProperty);
            set => SetValue(ViolinWidthProperty, value);
        }

        public IBrush? Fill
        {
            get => GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public IBrush? Stroke
        {
            get => GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        private void CalculateData(Size bounds)
        {
            // The first pass gathers every category and the global minimum and maximum. Each
            // category's density grid needs these bounds before any curve can be computed.
            var allCategoryData = new List<(string category, double[] values, object? dataItem)>();
            double globalMinValue = double.PositiveInfinity;
            double globalMaxValue = double.NegativeInfinity;

            foreach ((string category, double[] values, object? dataItem) in EnumerateSeries())
            {
                allCategoryData.Add((category, values, dataItem));
                for (int j = 0; j < values.Length; j++)
                {
                    double val = values[j];
                    if (val < globalMinValue) globalMinValue = val;
                    if (val > globalMaxValue) globalMaxValue = val;
                }
            }

            // With no usable items the cache is cleared, and Render stops after drawing the title.
            if (allCategoryData.Count == 0 || !double.IsFinite(globalMinValue) || !double.IsFinite(globalMaxValue))
            {
                _cachedData = null;
                return;
            }

            double globalRange = globalMaxValue - globalMinValue;
            // Pads the range by 10% on each side so extreme values and density tails are not
            // clipped. Example: values 10 to 30 give range 20, padded bounds 8 and 32, and a final
            // range of 24. If all values equal 5, the zero range becomes 1, giving bounds 4.9 and
            // 5.1 and a range of 0.2.
            if (globalRange == 0) globalRange = 1;
            globalMinValue -= globalRange * 0.1;
            globalMaxValue += globalRange * 0.1;
            globalRange = globalMaxValue - globalMinValue;

            _cachedMinValue = globalMinValue;
            _cachedMaxValue = globalMaxValue;
            _cachedRange = globalRange;

            _cachedData = new List<(string category, double[] values, (double value, double density)[] kde, double q1, double median, double q3, object? dataItem)>();

            foreach (var catData in allCategoryData)
            {
                (double value, double density)[] kde = Array.Empty<(double value, double density)>();
                double q1 = 0, median = 0, q3 = 0;

                if (catData.values.Length > 0)
                {
                    // Sorts a copy so the cached values keep their source order, while the
                    // percentile lookup gets the ascending order it needs.
                    double[] sortedValues = (double[])catData.values.Clone();
                    Array.Sort(sortedValues);
                    // Every category's density is sampled at the same 50 points across the padded
                    // global range, so the curves line up vertically.
                    kde = ComputeKernelDensity(sortedValues, globalMinValue, globalMaxValue, 50);

                    // Quartiles are computed only for five or more values. Render uses the same
                    // threshold, so the zero defaults are never drawn.
                    if (sortedValues.Length >= 5)
                    {
                        q1 = BrushHelper(sortedValues, 25);
                        median = BrushHelper(sortedValues, 50);
                        q3 = BrushHelper(sortedValues, 75);
                    }
                }

                _cachedData.Add((catData.category, catData.values, kde, q1, median, q3, catData.dataItem));
            }
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // Cleared before the early returns so hit regions from earlier data do not outlive it
            // when the source becomes empty or null.
            HitRegions.Clear();
            if (ItemsSource == null) return;

            // Recalculates when flagged, when the control was resized, or when an earlier pass
            // produced no cache. Without data, the last case repeats CalculateData on every
            // render.
            if (_needsRecalculation || bounds.Size != _lastSize || _cachedData == null)
            {
                CalculateData(bounds.Size);
                _needsRecalculation = false;
                _lastSize = bounds.Size;
            }

            if (_cachedData == null || _cachedData.Count == 0) return;

            double titleHeight = MeasureTitleHeight();
            const int bottomMargin = 30;
            // The plot area leaves 50 px on the left for tick labels, 20 px on the right, 10 px
            // below the title and 50 px at the bottom for category labels.
            var plotArea = new Rect(50, titleHeight + 10, bounds.Width - 70, bounds.Height - titleHeight - bottomMargin - 20);

            double minValue = _cachedMinValue;
            double maxValue = _cachedMaxValue;
            double range = _cachedRange;

            var axisPen = PenCache.GetPen(GetEffectiveAxisBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            context.DrawLine(axisPen, new Avalonia.Point(plotArea.Left, plotArea.Top), new Avalonia.Point(plotArea.Left, plotArea.Bottom));
            context.DrawLine(axisPen, new Avalonia.Point(plotArea.Left, plotArea.Bottom), new Avalonia.Point(plotArea.Right, plotArea.Bottom));

            var typeface = CachedTypeface;
            var labelForeground = GetEffectiveLabelForeground();
            double tickStep = NumericalAxis.CalculateNiceStep(range, 5);
            // The first tick is the smallest multiple of the step at or above the padded minimum.
            // Example: bounds 8 to 32 with a step of 5 give ticks 10, 15, 20, 25 and 30.
            double startTick = Math.Ceiling(minValue / tickStep) * tickStep;
            for (double tick = startTick; tick <= maxValue; tick += tickStep)
            {
                // Maps values linearly, with minValue at the bottom edge and maxValue at the top.
                // With bounds 8 to 32 and a plot area 200 px tall, tick 20 lands 100 px above the
                // bottom.
                double y = plotArea.Bottom - ((tick - minValue) / range) * plotArea.Height;

                var tickText = FormattedTextCache.GetFormattedText(tick.ToString("F0"), 10, labelForeground, typeface);
                context.DrawText(tickText, new Avalonia.Point(plotArea.Left - tickText.Width - 5, y - tickText.Height / 2));
            }

            double easedProgress = EasedProgress;

            HitRegions.Clear();
            for (int i = 0; i < _cachedData.Count; i++)
            {
                var data = _cachedData[i];
                // Each category gets an equal slot across the width and is centred in it. With 300
                // px and three categories, the centres sit at 50, 150 and 250 px from the left
                // edge of the plot area.
                double xPosition = plotArea.Left + (i + 0.5) * (plotArea.Width / _cachedData.Count);

                var seriesBrush = GetSeriesBrush(i);
                // Solid series brushes are drawn at 60% opacity so the box plot inside stays
                // visible. Other brush kinds are used as they are, and an explicit Fill overrides
                // both.
                var violinFill = Fill ?? (seriesBrush is Avalonia.Media.ISolidColorBrush ? SolidBrushCache.GetBrushWithOpacity(seriesBrush, 0.6) : seriesBrush);
                var outlinePen = PenCache.GetPen(Stroke ?? seriesBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

                if (data.values.Length > 0)
                {
                    var violinPoints = data.kde;
                    var geometry = new List<Avalonia.Point>();

                    // Densities are scaled against the category's own peak, so each violin reaches
                    // full width at its highest density whatever its value count. Non-finite
                    // densities are ignored.
                    double maxDensity = 0;
                    for (int j = 0; j < violinPoints.Length; j++)
                    {
                        if (double.IsFinite(violinPoints[j].density) && violinPoints[j].density > maxDensity)
                            maxDensity = violinPoints[j].density;
                    }

                    if (maxDensity > 0)
                    {
                        for (int j = 0; j < violinPoints.Length; j++)
                        {
                            double y = plotArea.Bottom - ((violinPoints[j].value - minValue) / range) * plotArea.Height;
                            // At its peak, the half-width on each side is ViolinWidth times half
                            // the slot, scaled by the eased animation progress. A 100 px slot with
                            // ViolinWidth 0.8 gives at most 40 px per side.
                            double width = (violinPoints[j].density / maxDensity) * (ViolinWidth * (plotArea.Width / _cachedData.Count) / 2) * easedProgress;
                            geometry.Add(new Avalonia.Point(xPosition - width, y));
                        }

                        // The left edge runs from the lowest to the highest value. The right edge
                        // is then walked in reverse, so the two sides join into one closed outline
                        // without crossing.
                        for (int j = violinPoints.Length - 1; j >= 0; j--)
                        {
                            double y = plotArea.Bottom - ((violinPoints[j].value - minValue) / range) * plotArea.Height;
                            double width = (violinPoints[j].density / maxDensity) * (ViolinWidth * (plotArea.Width / _cachedData.Count) / 2) * easedProgress;
                            geometry.Add(new Avalonia.Point(xPosition + width, y));
                        }

                        if (geometry.Count > 2)
                        {
                            var streamGeometry = new PolylineGeometry(geometry, true);
                            context.DrawGeometry(violinFill, outlinePen, streamGeometry);

                            var geoBounds = streamGeometry.Bounds;
                            if (IsInteractive())
                            {
                                // The violin's hit region is the outline's bounding box, and it
                                // reports the arithmetic mean of the category's values.
                                HitRegions.Add(new DataPointHitRegion(geoBounds, this, i, data.category, CalculateMean(data.values), data.dataItem, null));
                            }
                        }
                    }

                    if (ShowBoxPlot && data.values.Length >= 5)
                    {
                        double q1 = data.q1;
                        double med = data.median;
                        double q3 = data.q3;

                        // The box is 15% of the violin's full width: a 100 px slot with
                        // ViolinWidth 0.8 gives a box 12 px wide.
                        double boxWidth = ViolinWidth * (plotArea.Width / _cachedData.Count) * 0.15 * easedProgress;

                        double q1Y = plotArea.Bottom - ((q1 - minValue) / range) * plotArea.Height;
                        double q3Y = plotArea.Bottom - ((q3 - minValue) / range) * plotArea.Height;
                        double medY = plotArea.Bottom - ((med - minValue) / range) * plotArea.Height;

                        var boxOutlineBrush = GetEffectiveAxisBrush();
                        var boxOutline = PenCache.GetPen(boxOutlineBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
                        // The box is filled with a 10% tint of Foreground when that is a solid
                        // brush, and is transparent otherwise.
                        var boxFill = Foreground is Avalonia.Media.ISolidColorBrush ? SolidBrushCache.GetBrushWithOpacity(Foreground, 0.1) : (Avalonia.Media.IBrush)Brushes.Transparent;

                        // The box and median are skipped while the animation keeps the box
                        // narrower than half a pixel.
                        if (boxWidth > 0.5)
                        {
                            // Q3 is the larger value, so its y is smaller and forms the top edge.
                            // The height runs down to Q1.
                            var boxRect = new Rect(xPosition - boxWidth / 2, q3Y, boxWidth, q1Y - q3Y);
                            context.DrawRectangle(boxFill, boxOutline, boxRect);
                            if (IsInteractive())
                            {
                                HitRegions.Add(new DataPointHitRegion(boxRect, this, i, "Box (Q1-Q3)", (q1 + q3) / 2, data.dataItem, null));
                            }

                            if (ShowMedian)
                            {
                                var medianPen = PenCache.GetPen(boxOutlineBrush, 2, null, PenLineCap.Flat, PenLineJoin.Miter);
                                context.DrawLine(medianPen,
                                    new Avalonia.Point(xPosition - boxWidth / 2, medY),
                                    new Avalonia.Point(xPosition + boxWidth / 2, medY));
                                if (IsInteractive())
                                {
                                    // The median's hit region is a 4 px band centred on the 2 px
                                    // line, so it is easier to hover.
                                    HitRegions.Add(new DataPointHitRegion(new Rect(xPosition - boxWidth / 2, medY - 2, boxWidth, 4), this, i, "Median", med, data.dataItem, null));
                                }
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(data.category))
                {
                    var catText = FormattedTextCache.GetFormattedText(data.category, 11, labelForeground, typeface);
                    context.DrawText(catText, new Avalonia.Point(xPosition - catText.Width / 2, plotArea.Bottom + 5));
                }
            }
        }

        /// <summary>
        /// Lazily yields each item that supplies both a non-blank category and at least one finite
        /// number. Items that fail either test are skipped without any error.
        /// </summary>
        internal IEnumerable<(string category, double[] values, object? dataItem)> EnumerateSeries()
        {
            if (ItemsSource == null) yield break;

            foreach (var item in ItemsSource)
            {
                if (!TryGetCategoryFromDataItem(item, out string category)) continue;
                if (!TryGetValuesFromDataItem(item, out double[] values)) continue;

                yield return (category, values, item);
            }
        }

        private bool TryGetCategoryFromDataItem(object? item, out string category)
        {
            category = string.Empty;
            // Rejects null items, failed property lookups, null values and values whose runtime
            // type is exactly object. A label that converts to blank or whitespace is rejected
            // below.
            if (item == null || !PropertyAccessor.TryGetPropertyValue<object>(item, CategoryPath, out var value) || value == null || value.GetType() == typeof(object))
                return false;
            category = value.ToString() ?? string.Empty;
            return !string.IsNullOrWhiteSpace(category);
        }

        private bool TryGetValuesFromDataItem(object? item, out double[] values)
        {
            values = Array.Empty<double>();
            if (item == null || !PropertyAccessor.TryGetPropertyValue<object>(item, ValuesPath, out var rawValue) || rawValue == null)
                return false;

            // Strings are rejected even though they are enumerable, because iterating one yields
            // characters rather than numbers.
            if (rawValue is not System.Collections.IEnumerable enumerable || rawValue is string)
                return false;

            var list = new List<double>();
            foreach (var entry in enumerable)
            {
                // Non-numeric entries and NaN or infinite values are dropped one by one, so a
                // single bad entry does not discard the whole item.
                if (!TryConvertToDouble(entry, out double converted))
                    continue;
                if (!double.IsFinite(converted))
                    continue;

                list.Add(converted);
            }

            if (list.Count == 0)
                return false;

            values = list.ToArray();
            return true;
        }

        private static bool TryConvertToDouble(object? value, out double converted)
        {
            // Only these seven numeric types convert. Any other type, including unsigned integers
            // other than byte and numeric strings, is rejected.
            switch (value)
            {
                case double d:
                    converted = d;
                    return true;
                case float f:
                    converted = f;
                    return true;
                case int i:
                    converted = i;
                    return true;
                case long l:
                    converted = l;
                    return true;
                case decimal dec:
                    converted = (double)dec;
                    return true;
                case short s:
                    converted = s;
                    return true;
                case byte b:
                    converted = b;
                    return true;
                default:
                    converted = double.NaN;
                    return false;
            }
        }

        /// <summary>
        /// Returns 0 for an empty array. It feeds both the violin hit-region value and the standard
        /// deviation.
        /// </summary>
        private static double CalculateMean(double[] values)
        {
            if (values.Length == 0) return 0;
            double sum = 0;
            for (int i = 0; i < values.Length; i++)
                sum += values[i];
            return sum / values.Length;
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // The title is bold at size 16, centred horizontally 5 px below the top, in Foreground
            // when that is set and in the label foreground otherwise.
            var typeface = CachedBoldTypeface;
            var formattedText = FormattedTextCache.GetFormattedText(Title!, 16, Foreground ?? GetEffectiveLabelForeground(), typeface);
            context.DrawText(formattedText, new Avalonia.Point((bounds.Width - formattedText.Width) / 2, 5));
        }

        internal (double value, double density)[] ComputeKernelDensity(double[] values, double min, double max, int numPoints)
        {
            var result = new (double value, double density)[numPoints];

            // The bandwidth follows Silverman's rule of thumb: 1.06 times the standard deviation
            // times n to the power -1/5. Example: ten values with a standard deviation of 4 give
            // 1.06 × 4 × 10^-0.2 ≈ 2.68.
            double stdDev = 1.06 * CalculateStandardDeviation(values) * Math.Pow(values.Length, -0.2);

            // Identical values give zero deviation, so the bandwidth falls back to a tenth of the
            // sampled range (0.02 for bounds 4.9 to 5.1), and then to 1 if that is also unusable.
            if (stdDev <= 0 || double.IsNaN(stdDev))
                stdDev = (max - min) / 10;
            if (stdDev <= 0 || double.IsNaN(stdDev))
                stdDev = 1;

            for (int i = 0; i < numPoints; i++)
            {
                // Evenly spaced samples run from min at i = 0 to max at i = numPoints - 1, both
                // ends included.
                double x = min + (max - min) * i / (numPoints - 1);
                double density = 0;

                foreach (double value in values)
                {
                    double diff = (x - value) / stdDev;
                    // Sums a standard normal kernel for every value. Dividing by n times the
                    // bandwidth afterwards makes the curve integrate to about 1.
                    density += Math.Exp(-0.5 * diff * diff) / Math.Sqrt(2 * Math.PI);
                }
                density /= values.Length * stdDev;

                result[i] = (x, density);
            }

            return result;
        }

        /// <summary>
        /// Population standard deviation (divides by n, not n - 1). Returns 0 for an empty array.
        /// </summary>
        internal double CalculateStandardDeviation(double[] values)
        {
            if (values.Length == 0) return 0;
            double mean = CalculateMean(values);
            double sumSq = 0;
            for (int i = 0; i < values.Length; i++)
            {
                double diff = values[i] - mean;
                sumSq += diff * diff;
            }
            return Math.Sqrt(sumSq / values.Length);
        }

        /// <summary>
        /// Returns a percentile of an ascending array by interpolating linearly between the two
        /// nearest ranks.
        /// </summary>
        internal double BrushHelper(double[] sortedValues, double percentile)
        {
            // Example: five values at percentile 25 give index 1.0, so element 1 is returned
            // directly. Six values at percentile 50 give index 2.5, halfway between elements 2 and
            // 3.
            double index = (percentile / 100) * (sortedValues.Length - 1);
            int lower = (int)Math.Floor(index);
            int upper = (int)Math.Ceiling(index);

            if (lower == upper)
                return sortedValues[lower];
            return sortedValues[lower] + (sortedValues[upper] - sortedValues[lower]) * (index - lower);
        }
    }
}
