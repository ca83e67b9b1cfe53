/*
 * Draws a small trend chart from the numbers in ItemsSource, as a line, bars, a filled area or
 * win/loss blocks, chosen by SparklineType. Values are read either from the items themselves or
 * through a getter built for ValuePath, then kept in _cachedValues until a source swap, a
 * collection change or a path change sets _valuesDirty. Render then works out an inset drawing
 * rectangle, the minimum and the value range, and the brushes with their fallbacks. It clips to a
 * left-to-right wipe driven by AnimationProgress and hands off to one per-type drawing method. Bar
 * and win/loss charts switch to one column per pixel when there are far more values than pixels.
 * Line and area points are written into the shared PointBuffer, so each call overwrites the points
 * from the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A compact, inline sparkline chart that shows trends at a glance.
    /// </summary>
    public class SparklineChart : ChartBase
    {
        /// <summary>
        /// Defines the ItemsSource property.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<SparklineChart, IEnumerable?>(nameof(ItemsSource));

        /// <summary>
        /// Defines the ValuePath property.
        /// </summary>
        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<SparklineChart, string?>(nameof(ValuePath));

        /// <summary>
        /// Defines the SparklineType property.
        /// </summary>
        public static readonly StyledProperty<SparklineType> SparklineTypeProperty =
            AvaloniaProperty.Register<SparklineChart, SparklineType>(nameof(SparklineType), SparklineType.Line);

        /// <summary>
        /// Defines the LineBrush property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> LineBrushProperty =
            AvaloniaProperty.Register<SparklineChart, IBrush?>(nameof(LineBrush));

        /// <summary>
        /// Defines the AreaFill property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> AreaFillProperty =
            AvaloniaProperty.Register<SparklineChart, IBrush?>(nameof(AreaFill));

        /// <summary>
        /// Defines the BarBrush property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> BarBrushProperty =
            AvaloniaProperty.Register<SparklineChart, IBrush?>(nameof(BarBrush));

        /// <summary>
        /// Defines the WinBrush property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> WinBrushProperty =
            AvaloniaProperty.Register<SparklineChart, IBrush?>(nameof(WinBrush));

        /// <summary>
        /// Defines the LossBrush property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> LossBrushProperty =
            AvaloniaProperty.Register<SparklineChart, IBrush?>(nameof(LossBrush));

        /// <summary>
        /// Defines the ShowMarkers property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowMarkersProperty =
            AvaloniaProperty.Register<SparklineChart, bool>(nameof(ShowMarkers), false);

        /// <summary>
        /// Defines the ShowMinMax property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowMinMaxProperty =
            AvaloniaProperty.Register<SparklineChart, bool>(nameof(ShowMinMax), true);

        /// <summary>
        /// Defines the StrokeThickness property.
        /// </summary>
        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<SparklineChart, double>(nameof(StrokeThickness), 2.0);

        static SparklineChart()
        {
            // The fallback colors are parsed once for the type. Render uses them only when the
            // matching brush property is null, and DrawMinMaxDots always uses its two colors.
            _defaultBrush = Color.Parse("#2196F3");
            _minMarkerColor = Color.Parse("#F44336");
            _maxMarkerColor = Color.Parse("#4CAF50");
            _winBarColor = Color.Parse("#4CAF50");
            _lossBarColor = Color.Parse("#F44336");
            // Any change to these properties invalidates the visual so Render runs again. Edits
            // inside the same collection don't change the property value, so OnItemsSourceChanged
            // has to request the redraw itself.
            AffectsRender<SparklineChart>(
                ItemsSourceProperty,
                ValuePathProperty,
                SparklineTypeProperty,
                LineBrushProperty,
                AreaFillProperty,
                BarBrushProperty,
                WinBrushProperty,
                LossBrushProperty,
                ShowMarkersProperty,
                ShowMinMaxProperty,
                StrokeThicknessProperty);

            // When a new collection is assigned, the change handler moves from the old collection
            // to the new one. The cache is marked stale so the next Render extracts values again,
            // and the wipe animation restarts.
            ItemsSourceProperty.Changed.AddClassHandler<SparklineChart>((x, e) =>
            {
                x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnItemsSourceChanged);
                x._valuesDirty = true;
                x.ReplayAnimation();
            });

            // A path change only marks the values stale, because AffectsRender already requests
            // the redraw. OnPropertyChanged clears the cached getter separately.
            ValuePathProperty.Changed.AddClassHandler<SparklineChart>((x, _) =>
            {
                x._valuesDirty = true;
            });
        }

        /// <summary>
        /// This starts true so the first Render extracts values. Render clears it straight after
        /// rebuilding _cachedValues.
        /// </summary>
        private bool _valuesDirty = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SparklineChart"/> class.
        /// </summary>
        public SparklineChart()
        {
            // The control doesn't clip itself to its bounds. Render pushes its own clip rectangle
            // for the wipe animation instead.
            ClipToBounds = false;
        }

        /// <summary>
        /// This runs for adds, removes and resets inside the current collection. Because the
        /// property system sees no change there, the method marks values stale, restarts the
        /// animation and invalidates the visual itself.
        /// </summary>
        private void OnItemsSourceChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _valuesDirty = true;
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();

            // Passing null as the old value means only the subscription to the current ItemsSource
            // is added. Values are marked stale because the collection may have changed while no
            // handler was attached.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceChanged);

            _valuesDirty = true;
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // This mirrors the attach step: it unsubscribes from the current ItemsSource before
            // the base detaches its own subscriptions.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceChanged);

            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <inheritdoc />
        protected override global::Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new SparklineChartAutomationPeer(this);
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the value path.
        /// </summary>
        public string? ValuePath
        {
            get => GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }

        /// <summary>
        /// Gets or sets the sparkline visual type.
        /// </summary>
        public SparklineType SparklineType
        {
            get => GetValue(SparklineTypeProperty);
            set => SetValue(SparklineTypeProperty, value);
        }

        /// <summary>
        /// Gets or sets the line stroke brush for Line and Area sparklines.
        /// </summary>
        public IBrush? LineBrush
        {
            get => GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the area fill brush. Defaults to a translucent LineBrush when not set.
        /// </summary>
        public IBrush? AreaFill
        {
            get => GetValue(AreaFillProperty);
            set => SetValue(AreaFillProperty, value);
        }

        /// <summary>
        /// Gets or sets the bar fill brush for Bar sparklines.
        /// </summary>
        public IBrush? BarBrush
        {
            get => GetValue(BarBrushProperty);
            set => SetValue(BarBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush for positive bars in WinLoss sparklines.
        /// </summary>
        public IBrush? WinBrush
        {
            get => GetValue(WinBrushProperty);
            set => SetValue(WinBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush for negative bars in WinLoss sparklines.
        /// </summary>
        public IBrush? LossBrush
        {
            get => GetValue(LossBrushProperty);
            set => SetValue(LossBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show data point markers.
        /// </summary>
        public bool ShowMarkers
        {
            get => GetValue(ShowMarkersProperty);
            set => SetValue(ShowMarkersProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show min/max dot markers on the highest and lowest data points.
        /// </summary>
        public bool ShowMinMax
        {
            get => GetValue(ShowMinMaxProperty);
            set => SetValue(ShowMinMaxProperty, value);
        }

        /// <summary>
        /// Gets or sets the line stroke thickness in device-independent pixels.
        /// </summary>
        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// This is passed as both radii to DrawEllipse in DrawMinMaxDots. Render also uses it as
        /// the marker inset when ShowMinMax is on.
        /// </summary>
        private const double _minMaxDotDiameter = 4.0;

        /// <summary>
        /// This stays null until the first Render. Each extraction replaces it with a new list,
        /// which is never mutated afterwards.
        /// </summary>
        private List<double>? _cachedValues;
        /// <summary>
        /// The getter is cached against the runtime type of the item it was built for. A collection
        /// that alternates item types rebuilds the getter at every type switch.
        /// </summary>
        private Func<object, object>? _valuePathAccessor;
        private Type? _valuePathOwnerType;

        private static readonly Color _defaultBrush;
        private static readonly Color _minMarkerColor;
        private static readonly Color _maxMarkerColor;
        private static readonly Color _winBarColor;
        private static readonly Color _lossBarColor;

        /// <summary>
        /// Clearing the cached getter forces GetNumericValue to build a new one for the new path on
        /// its next call.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == ValuePathProperty)
            {
                _valuePathAccessor = null;
                _valuePathOwnerType = null;
            }
        }

        public override void Render(DrawingContext context)
        {
            using var _ = BeginRenderDiagnosticsScope(context);
            RecordRenderSourceDataPoints(ItemsSource);
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            // A zero or negative size draws nothing at all, not even the title.
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            DrawTitle(context, bounds);

            // With no source, only the title is drawn.
            if (ItemsSource == null) return;

            var plotBounds = GetPlotBoundsWithTitle(bounds);

            // Values are extracted again only when something has marked them stale, so ordinary
            // redraws reuse the cached list.
            if (_valuesDirty || _cachedValues == null)
            {
                _cachedValues = ExtractValues();
                _valuesDirty = false;
            }

            var values = _cachedValues;
            // The list can be empty even with a non-empty source, because null items and
            // non-finite values are dropped during extraction.
            if (values.Count == 0) return;

            // Min/max dots take precedence over point markers for the inset, since both can be on
            // at once.
            double markerInset = ShowMinMax
                ? _minMaxDotDiameter
                : ShowMarkers
                    ? 3.0
                    : 0.0;
            double strokeExtent = StrokeThickness / 2.0;
            // With the defaults (ShowMinMax true, StrokeThickness 2), the inset is max(8, 4 + 1 +
            // 4) = 9. With no markers and thickness 2, 0 + 1 + 4 = 5, so the floor of 8 applies.
            double inset = Math.Max(8.0, markerInset + strokeExtent + 4.0);
            var drawBounds = new Rect(plotBounds.Left + inset, plotBounds.Top + inset,
                                       plotBounds.Width - inset * 2, plotBounds.Height - inset * 2);

            // The list is non-empty and every value in it is finite, so both bounds are real
            // values after this loop.
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;
            for (int i = 0; i < values.Count; i++)
            {
                double v = values[i];
                if (v < minValue) minValue = v;
                if (v > maxValue) maxValue = v;
            }
            double valueRange = maxValue - minValue;
            // Flat data would divide by zero later, so a substitute range is used. If every value
            // is 50, the range becomes 5, each point normalizes to 0 and sits on the bottom edge.
            // If every value is 0, the range becomes 1.
            if (valueRange == 0) valueRange = Math.Max(1, Math.Abs(maxValue) * 0.1);

            // The area fallback derives from the resolved line brush, so a custom LineBrush also
            // tints the default fill at 0.2 opacity. Bars reuse the line brush when BarBrush is
            // unset.
            var lineBrush = LineBrush ?? SolidBrushCache.GetSolidBrush(_defaultBrush, 1.0);
            var areaFill = AreaFill ?? SolidBrushCache.GetBrushWithOpacity(lineBrush, 0.2);
            var barBrush = BarBrush ?? lineBrush;
            var winBrush = WinBrush ?? SolidBrushCache.GetSolidBrush(_winBarColor, 1.0);
            var lossBrush = LossBrush ?? SolidBrushCache.GetSolidBrush(_lossBarColor, 1.0);
            var linePen = PenCache.GetPen(lineBrush, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

            // Animation clips the drawing to a left-to-right wipe
            double clipWidth = AnimationProgress >= 1.0 ? plotBounds.Width
                : inset + (drawBounds.Width + inset) * AnimationProgress;

            // The clip starts at the plot's left edge. For example, with a plot width of 200 and
            // an inset of 9, the draw width is 182. At progress 0.5 the clip width is 9 + 191 ×
            // 0.5 = 104.5. At progress 0 only the left margin is uncovered.
            using (context.PushClip(new Rect(plotBounds.Left, plotBounds.Top, clipWidth, plotBounds.Height)))
            {
                // A SparklineType value outside these four cases draws nothing inside the clip.
                switch (SparklineType)
                {
                    case SparklineType.Line:
                        DrawLineSparkline(context, drawBounds, values, minValue, valueRange, lineBrush, linePen);
                        break;
                    case SparklineType.Bar:
                        DrawBarSparkline(context, drawBounds, values, minValue, valueRange, barBrush);
                        break;
                    case SparklineType.Area:
                        DrawAreaSparkline(context, drawBounds, values, minValue, valueRange, areaFill, linePen);
                        break;
                    case SparklineType.WinLoss:
                        DrawWinLossSparkline(context, drawBounds, values, winBrush, lossBrush);
                        break;
                }
            }

            // The geometry count is one rectangle per value for bar and win/loss charts, and count
            // − 1 segments for line and area charts, with a minimum of 1.
            if (AreRenderDiagnosticsEnabled)
            {
                RecordRenderedDataPoints(values.Count);
                RecordRenderGeometry(SparklineType == SparklineType.Bar || SparklineType == SparklineType.WinLoss
                    ? values.Count
                    : Math.Max(1, values.Count - 1));
            }
        }

        private void DrawLineSparkline(DrawingContext context, Rect bounds, List<double> values,
            double minValue, double valueRange, IBrush lineBrush, Pen linePen)
        {
            // When ShowMarkers is on, the helper path is skipped and BuildDetectLowPoints is used.
            // That builder gives exactly one point per value, which the marker loop below draws
            // on.
            var points = DetectPoints(bounds, values, minValue, valueRange, includeCircleMarkerExpansion: !ShowMarkers);
            // A single value yields one point, so nothing is drawn for it, not even the min/max
            // dots.
            if (points.Count < 2) return;

            DrawLine(context, points, linePen);

            if (ShowMarkers)
            {
                // Markers have a radius of 3, use the line brush and are drawn over the stroke.
                foreach (var point in points)
                    context.DrawEllipse(lineBrush, null, point, 3, 3);
            }

            // The dot positions are computed again from the values with the same mapping as
            // BuildDetectLowPoints, not read from the point list.
            if (ShowMinMax && points.Count > 0)
                DrawMinMaxDots(context, bounds, values, minValue, valueRange);
        }

        private void DrawAreaSparkline(DrawingContext context, Rect bounds, List<double> values,
            double minValue, double valueRange, IBrush areaFill, Pen linePen)
        {
            // Area charts always try the ChartPointMath path first, whatever ShowMarkers is set
            // to.
            var points = DetectPoints(bounds, values, minValue, valueRange, includeCircleMarkerExpansion: true);
            if (points.Count < 2) return;

            // Fill area: start from baseline, follow points, close at baseline
            FillArea(context, bounds, points, areaFill);
            // Stroke outline: open polyline along the data
            DrawLine(context, points, linePen);
        }

        /// <summary>
        /// This strokes an open, unfilled figure through the points. Callers make sure there are at
        /// least two points.
        /// </summary>
        private static void DrawLine(DrawingContext context, List<Point> points, Pen linePen)
        {
            // Stroke outline: open polyline along the data
            var outline = new StreamGeometry();
            using (var g = outline.Open())
            {
                g.BeginFigure(points[0], false);
                for (int i = 1; i < points.Count; i++)
                {
                    g.LineTo(points[i], isStroked: true);
                }
                g.EndFigure(false);
            }
            context.DrawGeometry(null, linePen, outline);
        }

        /// <summary>
        /// The fill polygon runs from the baseline under the first point, along the data, down to
        /// the baseline under the last point, then closes. The baseline is the bottom edge, where
        /// the minimum value maps, so the lowest point touches the fill edge.
        /// </summary>
        private static void FillArea(DrawingContext context, Rect bounds, List<Point> points, IBrush areaFill)
        {
            var fill = new StreamGeometry();
            using (var g = fill.Open())
            {
                g.BeginFigure(new Point(points[0].X, bounds.Bottom), isFilled: true);
                g.LineTo(points[0], isStroked: true);
                for (int i = 1; i < points.Count; i++)
                {
                    g.LineTo(points[i], isStroked: true);
                }
                g.LineTo(new Point(points[points.Count - 1].X, bounds.Bottom), isStroked: true);
                g.EndFigure(isClosed: true);
            }
            context.DrawGeometry(areaFill, null, fill);
        }

        private void DrawBarSparkline(DrawingContext context, Rect bounds, List<double> values,
            double minValue, double valueRange, IBrush barBrush)
        {
            // When there are too many values to give each its own bar, this draws one column per
            // pixel instead.
            if (ShouldAggregateBarraySparkline(bounds, values.Count, barBrush))
            {
                DrawAggregatedBarSparkline(context, bounds, values, minValue, valueRange, barBrush);
                return;
            }

            // Each value gets a slot of Width/count, split into 80% bar and 10% gap on each side.
            // With a width of 100 and 5 values, the slot is 20, the bar 16 and the gap 2, so bar 1
            // starts at Left + 22.
            double barWidth = bounds.Width / values.Count * 0.8;
            double barSpacing = bounds.Width / values.Count * 0.1;

            for (int i = 0; i < values.Count; i++)
            {
                double x = bounds.Left + i * (barWidth + barSpacing * 2) + barSpacing;
                // Heights are measured from the minimum, so the smallest value gets a zero-height
                // bar and doesn't show.
                double height = (values[i] - minValue) / valueRange * bounds.Height;
                double y = bounds.Bottom - height;

                context.DrawRectangle(barBrush, null, new Rect(x, y, barWidth, height));
            }
        }

        private void DrawWinLossSparkline(DrawingContext context, Rect bounds, List<double> values, IBrush winBrush, IBrush lossBrush)
        {
            // Both brushes must qualify before the per-pixel path is used. Otherwise every value
            // is drawn as its own bar.
            if (ShouldAggregateBarraySparkline(bounds, values.Count, winBrush) &&
                ShouldAggregateBarraySparkline(bounds, values.Count, lossBrush))
            {
                DrawAggregatedWinLossSparkline(context, bounds, values, winBrush, lossBrush);
                return;
            }

            // Each slot is 70% bar with 15% gap on each side. Every bar has the same height, 80%
            // of half the height: wins rise from the center line and losses hang below it. A value
            // of 0 counts as a win.
            var barWidth = bounds.Width / values.Count * 0.7;
            var spacing = bounds.Width / values.Count * 0.15;
            var centerY = bounds.Top + bounds.Height / 2;
            var maxBarHeight = bounds.Height / 2 * 0.8;

            for (int i = 0; i < values.Count; i++)
            {
                var x = bounds.Left + i * (barWidth + spacing * 2) + spacing;
                var isWin = values[i] >= 0;
                var barHeight = maxBarHeight;
                var y = isWin ? centerY - barHeight : centerY;

                context.DrawRectangle(isWin ? winBrush : lossBrush, null, new Rect(x, y, barWidth, barHeight));
            }
        }

        /// <summary>
        /// Aggregation starts above four values per unit of width. With a width of 100, more than
        /// 400 values are needed. The brush must also be a solid color that is effectively fully
        /// opaque.
        /// </summary>
        private static bool ShouldAggregateBarraySparkline(Rect bounds, int valueCount, IBrush brush)
        {
            return bounds.Width > 0 && valueCount > bounds.Width * 4 &&
                brush is ISolidColorBrush && brush.Opacity >= 0.999;
        }

        private static void DrawAggregatedBarSparkline(DrawingContext context, Rect bounds, List<double> values,
            double minValue, double valueRange, IBrush barBrush)
        {
            // Values are split into pixelWidth contiguous index ranges by integer division. With
            // 1000 values over a width of 100, column 0 covers indices 0 to 9, column 1 covers 10
            // to 19, and so on.
            var pixelWidth = Math.Max(1, (int)Math.Ceiling(bounds.Width));
            var pixelStep = bounds.Width / pixelWidth;
            var valueCount = values.Count;

            for (int pixel = 0; pixel < pixelWidth; pixel++)
            {
                int startIndex = pixel * valueCount / pixelWidth;
                int endIndex = (pixel + 1) * valueCount / pixelWidth;
                // This guard keeps every column at least one index wide when there are fewer
                // values than columns.
                if (endIndex <= startIndex) endIndex = startIndex + 1;

                double maxRatio = 0;
                for (int i = startIndex; i < endIndex && i < valueCount; i++)
                {
                    var ratio = (values[i] - minValue) / valueRange;
                    if (ratio > maxRatio) maxRatio = ratio;
                }

                // Columns whose highest value equals the overall minimum are skipped, matching the
                // zero-height bars of the plain path.
                if (maxRatio <= 0) continue;

                var barHeight = Math.Min(bounds.Height, maxRatio * bounds.Height);
                var x = bounds.Left + pixel * pixelStep;
                var y = bounds.Bottom - barHeight;

                context.DrawRectangle(barBrush, null, new Rect(x, y, pixelStep, barHeight));
            }
        }

        private static void DrawAggregatedWinLossSparkline(DrawingContext context, Rect bounds, List<double> values,
            IBrush winBrush, IBrush lossBrush)
        {
            // Columns are formed the same way as in DrawAggregatedBarSparkline. Each column draws
            // a win block if any of its values is zero or more, and a loss block if any is
            // negative, so a mixed column shows both.
            var pixelWidth = Math.Max(1, (int)Math.Ceiling(bounds.Width));
            var pixelStep = bounds.Width / pixelWidth;
            var valueCount = values.Count;
            var centerY = bounds.Top + bounds.Height / 2;
            var maxBarHeight = bounds.Height / 2 * 0.8;

            for (int pixel = 0; pixel < pixelWidth; pixel++)
            {
                int startIndex = pixel * valueCount / pixelWidth;
                int endIndex = (pixel + 1) * valueCount / pixelWidth;
                if (endIndex <= startIndex) endIndex = startIndex + 1;

                bool hasWin = false, hasLoss = false;
                for (int i = startIndex; i < endIndex && i < valueCount; i++)
                {
                    if (values[i] >= 0) hasWin = true;
                    else hasLoss = true;
                    // Once both kinds are found, the rest of the range can't change the result.
                    if (hasWin && hasLoss) break;
                }

                var x = bounds.Left + pixel * pixelStep;

                if (hasWin)
                    context.DrawRectangle(winBrush, null, new Rect(x, centerY - maxBarHeight, pixelStep, maxBarHeight));
                if (hasLoss)
                    context.DrawRectangle(lossBrush, null, new Rect(x, centerY, pixelStep, maxBarHeight));
            }
        }

        private List<Point> DetectPoints(Rect bounds, List<double> values, double minValue, double valueRange, bool includeCircleMarkerExpansion)
        {
            // This tries the shared ChartPointMath builder, which fills PointBuffer, whenever it
            // is allowed, there are at least two values and the width is positive. If the builder
            // fails, or any of these conditions doesn't hold, the manual builder runs. Both paths
            // return PointBuffer.
            if (includeCircleMarkerExpansion && values.Count > 1 && bounds.Width > 0 &&
                ChartPointMath.TryBuildLinePoints(
                    values,
                    PointBuffer,
                    bounds.Width,
                    bounds.Left,
                    bounds.Bottom,
                    bounds.Height,
                    bounds.Width / (values.Count - 1),
                    0,
                    minValue,
                    minValue + valueRange,
                    1,
                    null))
            {
                return PointBuffer;
            }

            return BuildDetectLowPoints(bounds, values, minValue, valueRange);
        }

        private List<Point> BuildDetectLowPoints(Rect bounds, List<double> values, double minValue, double valueRange)
        {
            // The shared buffer is cleared and refilled, so an earlier returned list is
            // overwritten.
            PointBuffer.Clear();
            var points = PointBuffer;
            if (values.Count == 1)
            {
                // A single value is centered horizontally and placed at its normalized height.
                points.Add(new Point(bounds.Left + bounds.Width / 2, bounds.Bottom - (values[0] - minValue) / valueRange * bounds.Height));
                return points;
            }

            // The first and last points sit on the left and right edges. With a width of 100 and 5
            // values, the step is 25. The minimum maps to Bottom, and the maximum maps to Top when
            // the range wasn't substituted.
            var xStep = bounds.Width / (values.Count - 1);

            for (int i = 0; i < values.Count; i++)
            {
                var x = bounds.Left + i * xStep;
                var val = values[i];
                var normalizedY = (val - minValue) / valueRange;
                var y = bounds.Bottom - normalizedY * bounds.Height;
                points.Add(new Point(x, y));
            }

            return points;
        }

        private static void DrawMinMaxDots(DrawingContext context, Rect bounds, List<double> values, double minValue, double valueRange)
        {
            int maxIndex = -1, minIndex = -1;
            for (int i = 0; i < values.Count; i++)
            {
                // The comparisons are strict, so the first occurrence wins when several values tie
                // for the minimum or maximum.
                if (minIndex < 0 || values[i] < values[minIndex]) minIndex = i;
                if (maxIndex < 0 || values[i] > values[maxIndex]) maxIndex = i;
            }

            if (minIndex >= 0)
            {
                var minPoint = PointForDataIndex(bounds, values[minIndex], minIndex, values.Count, minValue, valueRange);
                context.DrawEllipse(SolidBrushCache.GetSolidBrush(_minMarkerColor, 1.0), null, minPoint, _minMaxDotDiameter, _minMaxDotDiameter);
            }

            if (maxIndex >= 0)
            {
                var maxPoint = PointForDataIndex(bounds, values[maxIndex], maxIndex, values.Count, minValue, valueRange);
                context.DrawEllipse(SolidBrushCache.GetSolidBrush(_maxMarkerColor, 1.0), null, maxPoint, _minMaxDotDiameter, _minMaxDotDiameter);
            }
        }

        private static Point PointForDataIndex(Rect bounds, double value, int index, int count, double minValue, double valueRange)
        {
            // This is the same x and y mapping as BuildDetectLowPoints, including the centered
            // case for a single value.
            var x = count == 1 ? bounds.Left + bounds.Width / 2 : bounds.Left + index * (bounds.Width / (count - 1));
            var y = bounds.Bottom - (value - minValue) / valueRange * bounds.Height;
            return new Point(x, y);
        }

        private List<double> ExtractValues()
        {
            var values = new List<double>();
            // Render already returns before this when the source is null. This guard covers any
            // other caller.
            if (ItemsSource == null) return values;

            foreach (var item in ItemsSource)
            {
                // Null items are skipped, so they take no slot on the x axis.
                if (item == null) continue;
                var value = GetNumericValue(item);
                // NaN and infinities are dropped. Items of an unsupported type come back as 0 and
                // are kept, because 0 is finite.
                if (double.IsFinite(value))
                    values.Add(value);
            }

            return values;
        }

        private double GetNumericValue(object item)
        {
            // Without a path, the item itself must be a double, int, float or decimal. Any other
            // numeric type, such as long, maps to 0.
            if (string.IsNullOrEmpty(ValuePath))
            {
                return item switch
                {
                    double d => d,
                    int i => i,
                    float f => f,
                    decimal dec => (double)dec,
                    _ => 0
                };
            }

            var ownerType = item.GetType();
            // The getter is rebuilt only when the item type differs from the type it was last
            // built for. It is also rebuilt after OnPropertyChanged has cleared both fields.
            if (_valuePathOwnerType != ownerType)
            {
                _valuePathOwnerType = ownerType;
                _valuePathAccessor = PropertyAccessor.CreateGetter<object>(ownerType, ValuePath ?? string.Empty);
            }

            var value = PropertyAccessor.InvokeOrDefault<object>(_valuePathAccessor, item, "SparklineChart.ValuePath", null);
            // A missing or null result counts as 0. Like other unsupported results, it stays in
            // the series as a 0 value.
            if (value == null) return 0;

            return value switch
            {
                double d => d,
                int i => i,
                float f => f,
                decimal dec => (double)dec,
                _ => 0
            };
        }
    }
}
