/*
 * Draws each radar series as a polygon whose vertices sit on evenly spaced spokes around the
 * centre, at a distance set by the value relative to a maximum. Items added to or removed from the
 * series collection are made logical children of the chart, or released, and have their OwnerChart
 * set or cleared. A plain AxisLabels list is copied when assigned through the property, while an
 * observable one is subscribed to so its changes trigger a redraw. Render derives a centre and
 * radius from the bounds and draws grid rings, then spokes with labels, then each series with its
 * hit regions, markers and selection rings. Every drawing method uses at least three axes, so
 * spoke angles always match.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A chart control that displays data on a radar/spider chart.
    /// </summary>
    /// <example>
    /// <code>
    /// &lt;ac:RadarChart AxisCount="5"&gt;
    ///     &lt;ac:RadarSeries Values="3,4,5,3,4"/&gt;
    /// &lt;/ac:RadarChart&gt;
    /// </code>
    /// </example>
    public class RadarChart : HighlightableAxisGridChartBase
    {
        /// <summary>
        /// Fill for selection rings when a series has no SelectionBrush of its own; it is requested
        /// at full opacity from the brush cache.
        /// </summary>
        private static readonly Color DefaultSelectionColor = Colors.Red;

        /// <summary>
        /// The constructor hooks this list's CollectionChanged. The list starts empty, so every
        /// series gets parented only through that handler.
        /// </summary>
        private readonly AvaloniaList<RadarSeries> _series = new();
        /// <summary>
        /// The observable AxisLabels instance currently subscribed to, kept so the detach hook can
        /// unsubscribe that same instance.
        /// </summary>
        private INotifyCollectionChanged?
            _axisLabelsCollection;

        /// <summary>
        /// Gets the collection of series to display.
        /// </summary>
        [Content]
        public AvaloniaList<RadarSeries> Series => _series;

        /// <summary>
        /// Defines the AxisCount property.
        /// </summary>
        public static readonly StyledProperty<int> AxisCountProperty =
            AvaloniaProperty.Register<RadarChart, int>(nameof(AxisCount), 5);

        /// <summary>
        /// Gets or sets the number of axes (spokes) in the radar.
        /// </summary>
        public int AxisCount
        {
            get => GetValue(AxisCountProperty);
            set => SetValue(AxisCountProperty, value);
        }

        /// <summary>
        /// Defines the ShowGridLines property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowGridLinesProperty =
            AvaloniaProperty.Register<RadarChart, bool>(nameof(ShowGridLines), true);

        /// <summary>
        /// Gets or sets a value indicating whether to show concentric grid lines.
        /// </summary>
        public bool ShowGridLines
        {
            get => GetValue(ShowGridLinesProperty);
            set => SetValue(ShowGridLinesProperty, value);
        }

        /// <summary>
        /// Defines the GridLevels property.
        /// </summary>
        public static readonly StyledProperty<int> GridLevelsProperty =
            AvaloniaProperty.Register<RadarChart, int>(nameof(GridLevels), 5);

        /// <summary>
        /// Gets or sets the number of concentric grid levels.
        /// </summary>
        public int GridLevels
        {
            get => GetValue(GridLevelsProperty);
            set => SetValue(GridLevelsProperty, value);
        }

        /// <summary>
        /// Defines the AxisLabels property.
        /// </summary>
        public static readonly StyledProperty<IList<string>?> AxisLabelsProperty =
            AvaloniaProperty.Register<RadarChart, IList<string>?>(nameof(AxisLabels));

        /// <summary>
        /// Gets or sets the labels for each axis.
        /// </summary>
        public IList<string>? AxisLabels
        {
            get => GetValue(AxisLabelsProperty);
            // Only this setter takes a snapshot; a value applied directly to AxisLabelsProperty is
            // stored as given.
            set => SetValue(AxisLabelsProperty, CreateCollectionSnapshot(value));
        }

        static RadarChart()
        {
            // A change to any of these four properties schedules a redraw.
            Visual.AffectsRender<RadarChart>(
                AxisCountProperty,
                ShowGridLinesProperty,
                GridLevelsProperty,
                AxisLabelsProperty);
        }

        /// <summary>
        /// Initializes a new instance of the RadarChart class.
        /// </summary>
        public RadarChart()
        {
            _series.CollectionChanged += SeriesCollectionChanged;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadarChartAutomationPeer(this);
        }

        /// <summary>
        /// Keeps the logical tree and each series' OwnerChart in step with the collection. Old
        /// items are released before new ones are attached, so an item in both lists ends up
        /// parented to this chart.
        /// </summary>
        private void SeriesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no OldItems, so the series to release are found by scanning
                // LogicalChildren. They are collected first because removing from LogicalChildren
                // while enumerating it would change the collection during the loop.
                var toRemove = new List<RadarSeries>();
                foreach (var child in LogicalChildren)
                {
                    if (child is RadarSeries s)
                        toRemove.Add(s);
                }
                foreach (var s in toRemove)
                {
                    ((ISetLogicalParent)s).SetParent(null);
                    s.OwnerChart = null;
                    LogicalChildren.Remove(s);
                }
            }
            if (e.OldItems != null)
            {
                foreach (RadarSeries series in e.OldItems)
                {
                    ((ISetLogicalParent)series).SetParent(null);
                    series.OwnerChart = null;
                    LogicalChildren.Remove(series);
                }
            }
            if (e.NewItems != null)
            {
                foreach (RadarSeries series in e.NewItems)
                {
                    ((ISetLogicalParent)series).SetParent(this);
                    series.OwnerChart = this;
                    LogicalChildren.Add(series);
                }
            }
            // The legend entries come from the series set, so they are rebuilt on any change.
            InvalidateLegendItems();
            InvalidateVisual();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == AxisLabelsProperty)
            {
                // Moves the subscription from the old list to the new one, so edits to a list that
                // has been replaced no longer redraw the chart.
                UpdateCollectionChangedSubscription(
                    change.OldValue as INotifyCollectionChanged,
                    change.NewValue as INotifyCollectionChanged,
                    OnAxisLabelsCollectionChanged);
                _axisLabelsCollection = change.NewValue as INotifyCollectionChanged;
                InvalidateVisual();
            }
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            _axisLabelsCollection = AxisLabels as INotifyCollectionChanged;
            // Passing null as the old value only subscribes. Measure is invalidated as well as
            // visuals because label text may change.
            UpdateCollectionChangedSubscription(null, _axisLabelsCollection, OnAxisLabelsCollectionChanged);
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes before the base class detaches, then forgets the instance so a later
            // attach reads AxisLabels afresh.
            UpdateCollectionChangedSubscription(_axisLabelsCollection, null, OnAxisLabelsCollectionChanged);
            _axisLabelsCollection = null;
            base.OnLiveCollectionSubscriptionsDetached();
        }

        private void OnAxisLabelsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Null and observable lists are returned unchanged; any other list is copied into a new
        /// AvaloniaList. For example, a string array {"A","B"} becomes a new AvaloniaList holding
        /// "A" and "B", so later edits to the array are not seen.
        /// </summary>
        private static IList<string>? CreateCollectionSnapshot(IList<string>? value)
        {
            if (value == null || value is INotifyCollectionChanged)
                return value;

            return new AvaloniaList<string>(value);
        }

        protected override IEnumerable<ChartSeries> GetSeriesCore()
        {
            return _series;
        }

        /// <summary>
        /// Fills the triangle centre–p1–p2 with no outline; used to colour a series slice by slice.
        /// </summary>
        private static void DrawRadarSegment(
            DrawingContext context,
            Point center,
            Point p1,
            Point p2,
            IBrush brush)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(center, isFilled: true);
                ctx.LineTo(p1);
                ctx.LineTo(p2);
                ctx.EndFigure(isClosed: true);
            }
            context.DrawGeometry(brush, null, geometry);
        }

        public override void Render(DrawingContext context)
        {
            using var stateScope = BeginRenderDiagnosticsScope(context);
            base.Render(context);

            // Hit regions are rebuilt on every pass, so an early return below leaves none.
            HitRegions.Clear();
            var bounds = new Rect(Bounds.Size);

            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            var center = new Point(bounds.Width / 2, bounds.Height / 2);
            // The 40-pixel margin leaves room for axis labels drawn 15 pixels beyond the rim; on a
            // 300x200 control the radius is 100 - 40 = 60. A control smaller than 80 pixels gives
            // a negative value, which is clamped to zero below.
            var radius = Math.Min(bounds.Width, bounds.Height) / 2 - 40;

            // A title takes a further 15 pixels: a 300x200 control with a title gets a radius of
            // 60 - 15 = 45.
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
                radius -= 15;
            }

            radius = Math.Max(0, radius);

            // Grid, spokes and series are drawn in that order, so series paint over the grid.
            if (ShowGridLines)
            {
                DrawGridLines(context, center, radius);
            }

            DrawAxes(context, center, radius);
            DrawSeries(context, center, radius);
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // Centred horizontally, 5 pixels from the top, at size 16 in the bold typeface.
            var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
            var x = (bounds.Width - titleText.Width) / 2;
            context.DrawText(titleText, new Point(x, 5));
        }

        private void DrawGridLines(DrawingContext context, Point center, double radius)
        {
            var gridPen = GridPen;
            // An AxisCount below three, including zero or a negative value, still gives a
            // triangle. DrawAxes and DrawSeries apply the same clamp, so rings, spokes and
            // vertices line up.
            var numAxes = Math.Max(3, AxisCount);
            var angleStep = 2 * Math.PI / numAxes;

            // Rings are spaced evenly out to the radius: 5 levels at radius 60 give rings of 12,
            // 24, 36, 48 and 60. GridLevels of zero or less draws no rings.
            for (int level = 1; level <= GridLevels; level++)
            {
                var ringRadius = radius * level / GridLevels;

                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    bool first = true;
                    // The loop runs one step past the last axis; at i = numAxes the angle has
                    // turned a full 2π back to the first vertex.
                    for (int i = 0; i <= numAxes; i++)
                    {
                        // Starting at -π/2 puts the first spoke straight up. Because screen y
                        // grows downward, rising angles step clockwise.
                        var angle = -Math.PI / 2 + i * angleStep;
                        var x = center.X + ringRadius * Math.Cos(angle);
                        var y = center.Y + ringRadius * Math.Sin(angle);

                        if (first)
                        {
                            // The figure is not filled, so only the ring outline is stroked.
                            ctx.BeginFigure(new Point(x, y), false);
                            first = false;
                        }
                        else
                        {
                            ctx.LineTo(new Point(x, y));
                        }
                    }
                    ctx.EndFigure(true);
                }

                // Draw polygon grid rings
                context.DrawGeometry(null, gridPen, geometry);
            }
        }

        private void DrawAxes(DrawingContext context, Point center, double radius)
        {
            var axisPen = AxisPen;
            var labelBrush = GetEffectiveLabelForeground();
            var typeface = CachedTypeface;
            var numAxes = Math.Max(3, AxisCount);
            var angleStep = 2 * Math.PI / numAxes;

            for (int i = 0; i < numAxes; i++)
            {
                var angle = -Math.PI / 2 + i * angleStep;
                var x = center.X + radius * Math.Cos(angle);
                var y = center.Y + radius * Math.Sin(angle);

                context.DrawLine(axisPen, center, new Point(x, y));

                // Draw axis labels
                if (AxisLabels != null && i < AxisLabels.Count)
                {
                    // Labels sit 15 pixels past the rim, inside the 40-pixel margin kept by
                    // Render.
                    var labelX = center.X + (radius + 15) * Math.Cos(angle);
                    var labelY = center.Y + (radius + 15) * Math.Sin(angle);

                    // Only indices below the label count get a label, so missing labels leave
                    // spokes bare and extra labels are ignored.
                    var labelText = FormattedTextCache.GetFormattedText(AxisLabels[i], 11, labelBrush, typeface);

                    // Center the label on the calculated point
                    labelX -= labelText.Width / 2;
                    labelY -= labelText.Height / 2;

                    context.DrawText(labelText, new Point(labelX, labelY));
                }
            }
        }

        private void DrawSeries(DrawingContext context, Point center, double radius)
        {
            var numAxes = Math.Max(3, AxisCount);
            var angleStep = 2 * Math.PI / numAxes;
            // Advanced only at the end of a drawn series. An empty series skips via continue and
            // does not use up a palette colour.
            var colorIndex = 0;

            foreach (var series in _series)
            {
                // Values beyond the axis count are dropped. With fewer values than axes, the
                // polygon covers only the first spokes.
                var values = series.GetValuesWithItems().Take(numAxes).ToList();
                if (values.Count == 0)
                    continue;

                // A positive MaxValue fixes the scale; otherwise the largest value is used. For
                // values 3, 4 and 5 the maximum is 5, so at radius 60 the value 4 lands 48 pixels
                // out. An all-zero series uses 1 to avoid dividing by zero.
                var maxValue = series.MaxValue > 0
                    ? series.MaxValue
                    : values.Max(v => v.Value);
                if (maxValue == 0) maxValue = 1;

                // A missing Fill falls back to the palette colour for this series' position, and a
                // missing Stroke falls back to the fill.
                var fillBrush = series.Fill ?? GetSeriesBrush(colorIndex);
                var strokeBrush = series.Stroke ?? fillBrush;

                // Create pen for stroke
                var pen = PenCache.GetPen(strokeBrush, series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);

                // A PointBrushPath switches to per-item colouring of slices, edges and markers.
                var useMultiColor = !string.IsNullOrEmpty(series.PointBrushPath);

                // Collect screen points for the radar polygon
                var screenPoints = new List<(Point point, object? dataItem, double computedY)>(values.Count);

                // AnimationProgress scales every value toward the centre: at 0.5 the value 4 above
                // sits 24 pixels out. The scaled value is also what hit regions report.
                for (int i = 0; i < values.Count; i++)
                {
                    // Apply animation progress to the value first
                    var animatedValue = values[i].Value * series.AnimationProgress;

                    // Calculate position based on animated value
                    var valueRadius = radius * (animatedValue / maxValue);
                    var angle = -Math.PI / 2 + i * angleStep;

                    var x = center.X + valueRadius * Math.Cos(angle);
                    var y = center.Y + valueRadius * Math.Sin(angle);

                    screenPoints.Add((new Point(x, y), values[i].DataItem, animatedValue));
                }

                // Draw filled polygon
                fillBrush = SolidBrushCache.GetBrushWithOpacity(fillBrush, series.FillOpacity);

                // The series itself is faded when its dim opacity is below 0.999. useHighlight
                // holds only for an undimmed series while a highlight is active, and then enables
                // per-point marker dimming.
                var highlightEnabled = IsHighlightEnabled || series.IsHighlightEnabled;
                var dimOpacity = highlightEnabled ? GetHighlightDimOpacity(series) : 1.0;
                var useHighlight = highlightEnabled && dimOpacity >= 0.999 && IsHighlightActive;

                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        var pt = screenPoints[i].point;
                        if (i == 0)
                        {
                            ctx.BeginFigure(pt, isFilled: true);
                        }
                        else
                        {
                            ctx.LineTo(pt);
                        }
                    }
                    ctx.EndFigure(isClosed: true);
                }

                // The using declaration keeps the opacity pushed until the end of this loop
                // iteration, so fill, stroke, markers and selection rings of a dimmed series all
                // fade together.
                using var _ = dimOpacity < 0.999
                    ? context.PushOpacity(dimOpacity)
                    : default(DrawingContext.PushedState);

                if (useMultiColor)
                {
                    // Draw each segment with the color from the data-bound brush
                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        // Slice i runs from point i to the next point, wrapping to 0, and takes
                        // the brush of the point it ends at. With 5 points, slice 4 joins point 4
                        // to point 0 and uses item 0's brush.
                        var segIdx = (i + 1) % screenPoints.Count;
                        // The fallback is the raw fill or palette brush rather than fillBrush;
                        // fill opacity is applied on the next line.
                        var segBrush = ResolvePointBrush(screenPoints[segIdx].dataItem, series.PointBrushPath, series.Fill ?? GetSeriesBrush(colorIndex));
                        segBrush = SolidBrushCache.GetBrushWithOpacity(segBrush, series.FillOpacity);
                        DrawRadarSegment(context, center, screenPoints[i].point, screenPoints[segIdx].point, segBrush);
                    }

                    // Draw stroke with per-segment colors
                    for (int i = 1; i < screenPoints.Count; i++)
                    {
                        // Each edge takes the brush of the point it ends at, so edge i - 1 → i
                        // uses item i.
                        var segPen = PenCache.GetPen(
                            ResolvePointBrush(screenPoints[i].dataItem, series.PointBrushPath, strokeBrush),
                            series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                        context.DrawLine(segPen, screenPoints[i - 1].point, screenPoints[i].point);
                    }
                    // The closing edge from the last point back to the first takes item 0's brush,
                    // as the last slice does.
                    if (screenPoints.Count > 1)
                    {
                        var closePen = PenCache.GetPen(
                            ResolvePointBrush(screenPoints[0].dataItem, series.PointBrushPath, strokeBrush),
                            series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                        context.DrawLine(closePen, screenPoints[^1].point, screenPoints[0].point);
                    }
                }
                else
                {
                    context.DrawGeometry(fillBrush, pen, geometry);
                }

                // Only register hit regions once the chart animation is near-complete,
                // so spider regions don't occupy their target position while still
                // moving from the center.
                if (AnimationProgress >= 0.9)
                {
                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        var (point, dataItem, animatedValue) = screenPoints[i];
                        // The hit box is a square centred on the vertex, at least 20 pixels wide;
                        // a MarkerSize of 30 gives a 30-pixel box.
                        var hitSize = Math.Max(series.MarkerSize, 20);
                        var hitRect = new Rect(
                            point.X - hitSize / 2,
                            point.Y - hitSize / 2,
                            hitSize,
                            hitSize);

                        // The region is named by the axis label when one exists, otherwise by the
                        // axis index as text.
                        var label = AxisLabels != null && i < AxisLabels.Count
                            ? AxisLabels[i]
                            : i.ToString();

                        // Only series with pointer interactions register regions.
                        if (HasSeriesPointerInteractions(series))
                        {
                            HitRegions.Add(new DataPointHitRegion(
                                hitRect, series, i, label, animatedValue, dataItem));
                        }
                    }
                }

                // With markers off but a highlight active, markers are still drawn, though the
                // check below skips every point that is dimmed.
                if (series.ShowMarkers || useHighlight)
                {
                    // Draw markers
                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        var (point, dataItem, _) = screenPoints[i];
                        var pointDim = GetHighlightDimOpacity(series, i);
                        if (!series.ShowMarkers && pointDim < 0.999)
                            continue;
                        var markerBrush = strokeBrush;
                        if (useMultiColor)
                        {
                            markerBrush = ResolvePointBrush(dataItem, series.PointBrushPath, markerBrush);
                        }
                        // Opacity is pushed per marker only under an active highlight. In that
                        // case the series itself is not dimmed, so the two pushes never stack.
                        using (pointDim < 0.999 && useHighlight
                            ? context.PushOpacity(pointDim)
                            : default(DrawingContext.PushedState))
                        {
                            context.DrawEllipse(markerBrush, null, point, series.MarkerSize / 2, series.MarkerSize / 2);
                        }
                    }
                }

                // Draw selection indicators
                if (series.IsSelectionEnabled)
                {
                    // Selection rings are drawn last, over markers, for each selected index within
                    // the drawn points.
                    var selBrush = series.SelectionBrush ?? SolidBrushCache.GetSolidBrush(DefaultSelectionColor, 1);
                    var selStroke = series.SelectionStroke;
                    var selStrokeWidth = series.SelectionStrokeThickness;

                    for (int i = 0; i < screenPoints.Count; i++)
                    {
                        if (series.IsDataPointSelected(i))
                        {
                            var pt = screenPoints[i].point;
                            // The ring is 1.5 times the marker size, or 9 pixels when MarkerSize
                            // is zero: MarkerSize 8 gives a 12-pixel ring.
                            var selSize = (series.MarkerSize > 0 ? series.MarkerSize : 6) * 1.5;
                            // The ring outline uses SelectionStroke at SelectionStrokeThickness,
                            // or a 1-pixel white pen when no stroke is set.
                            var selPen = selStroke != null
                                ? PenCache.GetPen(selStroke, selStrokeWidth, null, PenLineCap.Flat, PenLineJoin.Miter)
                                : PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
                            context.DrawEllipse(selBrush, selPen, pt, selSize / 2, selSize / 2);
                        }
                    }
                }

                colorIndex++;
            }
        }
    }
}
