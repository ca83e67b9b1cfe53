/*
 * Plots line series on a circular grid. Each data point's X is an angle in degrees added to
 * StartAngle, and its Y is mapped linearly from the radius axis range onto the pixel radius.
 * Render sizes the plot circle, settles the radius range (automatic when RadiusAxisMax is NaN),
 * draws rings and spokes, then draws every series inside a circular clip. A series with no
 * markers, point brushes, per-point highlight or pointer interactions takes a fast path. That path
 * either reduces dense data to first, minimum, maximum and last points per bucket in the shared
 * PointBuffer, or streams the points straight into one geometry. Otherwise the full path maps each
 * point with its item and draws segments, registers hit regions and draws markers. The Series
 * collection's change handler keeps each series parented to this chart in the logical tree.
 */
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using Avalonia;
using Avalonia.LogicalTree;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart that displays data in a radial coordinate system.
/// </summary>
public class PolarChart : HighlightableGridLineChartBase
{
    /// <summary>
    /// Defines the <see cref="ShowGridLines"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowGridLinesProperty =
        AvaloniaProperty.Register<PolarChart, bool>(nameof(ShowGridLines), true);

    /// <summary>
    /// Defines the <see cref="GridLineStrokeThickness"/> property.
    /// </summary>
    public static readonly StyledProperty<double> GridLineStrokeThicknessProperty =
        AvaloniaProperty.Register<PolarChart, double>(nameof(GridLineStrokeThickness), 1.0);

    /// <summary>
    /// Defines the <see cref="RadiusAxisMin"/> property.
    /// </summary>
    public static readonly StyledProperty<double> RadiusAxisMinProperty =
        AvaloniaProperty.Register<PolarChart, double>(nameof(RadiusAxisMin), 0.0);

    /// <summary>
    /// Defines the <see cref="RadiusAxisMax"/> property.
    /// </summary>
    public static readonly StyledProperty<double> RadiusAxisMaxProperty =
        AvaloniaProperty.Register<PolarChart, double>(nameof(RadiusAxisMax), double.NaN);

    /// <summary>
    /// Defines the <see cref="StartAngle"/> property.
    /// </summary>
    public static readonly StyledProperty<double> StartAngleProperty =
        AvaloniaProperty.Register<PolarChart, double>(nameof(StartAngle), -90.0);

    /// <summary>
    /// Registers every chart-level visual property with AffectsRender, so changing any of them
    /// makes Avalonia re-run Render; GridLineBrushProperty is inherited from the base class.
    /// </summary>
    static PolarChart()
    {
        AffectsRender<PolarChart>(
            ShowGridLinesProperty, GridLineBrushProperty, GridLineStrokeThicknessProperty,
            RadiusAxisMinProperty, RadiusAxisMaxProperty, StartAngleProperty);
    }

    /// <summary>
    /// Backing store for Series; the CollectionChanged handler wired in the constructor keeps its
    /// contents and the logical tree in step.
    /// </summary>
    private readonly AvaloniaList<PolarLineSeries> _series = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="PolarChart"/> class.
    /// </summary>
    public PolarChart()
    {
        // Keeps logical parent, OwnerChart and LogicalChildren consistent with the collection for
        // each kind of change, then refreshes legend and visuals.
        _series.CollectionChanged += (_, e) =>
        {
            // A Reset carries no OldItems, so the series to detach are found by scanning the
            // logical children for PolarLineSeries.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // The matches are copied into a list first, because removing them from
                // LogicalChildren while enumerating it would change the collection being iterated.
                List<PolarLineSeries> children = new List<PolarLineSeries>();
                foreach (ILogical child in ((ILogical)this).LogicalChildren)
                {
                    if (child is PolarLineSeries series)
                    {
                        children.Add(series);
                    }
                }
                foreach (PolarLineSeries child in children)
                {
                    ((ISetLogicalParent)child).SetParent(null);
                    child.OwnerChart = null;
                    LogicalChildren.Remove(child);
                }
            }
            // Old items are detached before new ones are attached, so a Replace that puts the same
            // series back ends with it attached.
            if (e.OldItems != null)
            {
                foreach (PolarLineSeries series in e.OldItems)
                {
                    ((ISetLogicalParent)series).SetParent(null);
                    series.OwnerChart = null;
                    LogicalChildren.Remove(series);
                }
            }
            if (e.NewItems != null)
            {
                foreach (PolarLineSeries series in e.NewItems)
                {
                    ((ISetLogicalParent)series).SetParent(this);
                    series.OwnerChart = this;
                    LogicalChildren.Add(series);
                }
            }
            // Legend entries come from the series, so both the legend and the drawing are
            // refreshed after any change.
            InvalidateLegendItems();
            InvalidateVisual();
        };
    }

    /// <summary>
    /// Supplies the polar-specific peer, which reports the chart title as the accessible name when
    /// one is set.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new PolarChartAutomationPeer(this);
    }

    /// <summary>
    /// Gets the collection of polar line series to display.
    /// </summary>
    [Avalonia.Metadata.Content]
    public AvaloniaList<PolarLineSeries> Series => _series;

    /// <summary>
    /// Gets or sets whether grid lines are displayed.
    /// </summary>
    public bool ShowGridLines
    {
        get => GetValue(ShowGridLinesProperty);
        set => SetValue(ShowGridLinesProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness of grid lines.
    /// </summary>
    public double GridLineStrokeThickness
    {
        get => GetValue(GridLineStrokeThicknessProperty);
        set => SetValue(GridLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the minimum value of the radius axis.
    /// </summary>
    public double RadiusAxisMin
    {
        get => GetValue(RadiusAxisMinProperty);
        set => SetValue(RadiusAxisMinProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum value of the radius axis.
    /// </summary>
    public double RadiusAxisMax
    {
        get => GetValue(RadiusAxisMaxProperty);
        set => SetValue(RadiusAxisMaxProperty, value);
    }

    /// <summary>
    /// Gets or sets the start angle in degrees (0 is East, 90 is South).
    /// </summary>
    public double StartAngle
    {
        get => GetValue(StartAngleProperty);
        set => SetValue(StartAngleProperty, value);
    }

    /// <summary>
    /// Exposes the polar series to the base class as its series list.
    /// </summary>
    protected override IEnumerable<ChartSeries> GetSeriesCore()
    {
        return _series;
    }

    public override void Render(DrawingContext context)
    {
        // The diagnostics scope is disposed when Render returns, on every exit path.
        using var _ = BeginRenderDiagnosticsScope(context);

        // Base content is drawn first, so the grid and series drawn here appear above it.
        base.Render(context);

        // Hit regions are rebuilt from scratch on each render and added again only once the
        // animation is nearly complete, so early animation frames have none.
        HitRegions.Clear();

        // A rectangle at the origin with the control's size, because drawing coordinates are local
        // to the control.
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
            return;

        var center = new Point(bounds.Width / 2, bounds.Height / 2);
        // A 40 px margin leaves room for the angle labels, which sit 15 px outside the ring. For a
        // 400 by 300 control the radius is 150 - 40 = 110, or 95 with a title.
        var radius = Math.Min(bounds.Width, bounds.Height) / 2 - 40;

        // Title
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
            // The title uses 15 px more of the margin.
            radius -= 15;
        }

        // Small controls can leave no room for a circle, in which case nothing beyond the base
        // content and title is drawn.
        if (radius <= 0)
            return;

        // Determine radius range
        var minRadiusVal = RadiusAxisMin;
        var maxRadiusVal = RadiusAxisMax;

        // NaN means automatic. The maximum becomes the largest GetMaxRadius over all series,
        // hidden ones included, or 100 when none is positive, then gets 10% padding. A largest
        // value of 50 gives 55. RadiusAxisMin is never automatic.
        if (double.IsNaN(maxRadiusVal))
        {
            maxRadiusVal = 0;
            foreach (var s in _series)
            {
                var max = s.GetMaxRadius();
                if (max > maxRadiusVal) maxRadiusVal = max;
            }
            if (maxRadiusVal == 0) maxRadiusVal = 100;
            // Add some padding
            maxRadiusVal *= 1.1;
        }

        // Draw Grid
        if (ShowGridLines)
        {
            // The grid is drawn before the clip is pushed, so the angle labels outside the circle
            // stay visible.
            DrawPolarGrid(context, center, radius, minRadiusVal, maxRadiusVal);
        }

        // Draw Series
        // Clip to circle
        var clipGeometry = new EllipseGeometry(new Rect(center.X - radius, center.Y - radius, radius * 2, radius * 2));
        // The circular clip hides any part of a series lying beyond the outer ring, for example Y
        // values above RadiusAxisMax.
        using (context.PushGeometryClip(clipGeometry))
        {
            DrawPolarSeries(context, center, radius, minRadiusVal, maxRadiusVal);
            // Drawn inside the same clip, so these overlays are also limited to the circle.
            DrawFallbackSelectionOverlays(context);
        }
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        // A 16 pt bold title, centred horizontally 5 px from the top.
        var text = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
        var x = (bounds.Width - text.Width) / 2;
        context.DrawText(text, new Point(x, 5));
    }

    private void DrawPolarGrid(DrawingContext context, Point center, double radius, double minVal, double maxVal)
    {
        // One cached pen draws all rings and spokes.
        var gridPen = PenCache.GetPen(GetEffectiveGridLineBrush(), GridLineStrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
        var textBrush = GetEffectiveLabelForeground();
        var typeface = CachedTypeface;

        // Radial circles
        int circles = 5;
        // Five evenly spaced rings, each labelled with the matching radius-axis value. With min 0
        // and max 55, ring 1 sits at radius / 5 and is labelled 11, and ring 5 is labelled 55. G3
        // keeps three significant digits.
        for (int i = 1; i <= circles; i++)
        {
            double r = radius * i / circles;
            context.DrawEllipse(null, gridPen, center, r, r);

            // Label
            var val = minVal + (maxVal - minVal) * i / circles;
            var label = FormattedTextCache.GetFormattedText(val.ToString("G3"), 11, textBrush, typeface);
            // Each label sits just above the top of its ring, 2 px right of the vertical through
            // the centre.
            context.DrawText(label, new Point(center.X + 2, center.Y - r - label.Height));
        }

        // Angular lines
        for (int deg = 0; deg < 360; deg += 30)
        {
            // Twelve spokes 30 degrees apart, rotated by StartAngle. Screen y grows downward, so
            // angles run clockwise. With the default -90 the spoke labelled 0° points straight up.
            // The labels show the offset from StartAngle, not the absolute angle.
            double rad = (StartAngle + deg) * Math.PI / 180.0;

            var p1 = center;
            var p2 = new Point(
                center.X + radius * Math.Cos(rad),
                center.Y + radius * Math.Sin(rad));

            context.DrawLine(gridPen, p1, p2);

            // Label at the end (outside)
            double labelR = radius + 15;
            // The label is centred on a point 15 px beyond the outer ring along the spoke.
            var labelP = new Point(
                center.X + labelR * Math.Cos(rad),
                center.Y + labelR * Math.Sin(rad));

            var labelText = FormattedTextCache.GetFormattedText($"{deg}°", 11, textBrush, typeface);
            context.DrawText(labelText, new Point(labelP.X - labelText.Width / 2, labelP.Y - labelText.Height / 2));
        }
    }

    /// <summary>
    /// Draws each visible series in collection order. Each series takes either the fast plain-line
    /// path or the full path, which keeps each point's item for per-point brushes, highlight
    /// dimming, hit regions and markers.
    /// </summary>
    private void DrawPolarSeries(DrawingContext context, Point center, double radius, double minVal, double maxVal)
    {
        // Palette index for series without their own Stroke. Hidden series skip it, so the series
        // after a hidden one takes the hidden one's colour.
        int index = 0;
        double range = maxVal - minVal;
        // When max is not above min, a range of 1 keeps the division finite. Radii then become (Y
        // - min) times the pixel radius.
        if (range <= 0) range = 1; // Avoid div by zero

        foreach (var series in _series)
        {
            if (!series.IsVisible) continue;

            // An explicit Stroke on the series overrides the palette colour.
            var strokeBrush = series.Stroke ?? GetSeriesBrush(index);
            var pen = PenCache.GetPen(strokeBrush, series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            bool hasPointBrush = !string.IsNullOrEmpty(series.PointBrushPath);
            bool highlightEnabled = series.IsHighlightEnabled || IsHighlightEnabled;
            // A series dimmed by the current highlight is drawn entirely at its reduced opacity;
            // otherwise it uses full opacity.
            var opacity = highlightEnabled ? GetHighlightDimOpacity(series) : 1;
            // Per-point dimming is used only when this series is itself at full opacity (within
            // 1e-3) while a highlight is active.
            var useIndividualHighlight = highlightEnabled && opacity >= 1d - 1e-3 && IsHighlightActive;
            // Hit regions are registered only for series that report pointer interactions.
            bool highlightByX = HasSeriesPointerInteractions(series);

            // The fast path is tried only when no per-point work is needed. If it returns false
            // because it met a non-finite value, the series falls through to the full path below.
            if (!series.ShowMarkers && !hasPointBrush && !useIndividualHighlight && !highlightByX &&
                TryRenderPlainPolarLine(context, series, center, radius, minVal, range, pen, opacity))
            {
                index++;
                continue;
            }

            // Materialised once, because the mapped list is indexed repeatedly for segments, hit
            // regions and markers.
            var pointsWithItems = series.GetDataPointsWithItems().ToList();
            // An empty series still advances the colour index, so the series after it keeps its
            // palette colour.
            if (pointsWithItems.Count == 0)
            {
                index++;
                continue;
            }

            // Map to screen
            var mappedPoints = new List<(Point Point, object? Item, double X, double Y)>(pointsWithItems.Count);
            foreach (var (point, item) in pointsWithItems)
            {
                var angleDeg = StartAngle + point.X;
                var angleRad = angleDeg * Math.PI / 180.0;
                // Values below min give a negative r, which plots on the opposite side of the
                // centre. Example: min 0, range 55, radius 95, Y 27.5, both progresses 1 gives r =
                // 0.5 × 95 = 47.5 px.
                var r = (point.Y - minVal) / range * radius * AnimationProgress * series.AnimationProgress;

                var screenPt = new Point(
                    center.X + r * Math.Cos(angleRad),
                    center.Y + r * Math.Sin(angleRad));
                mappedPoints.Add((screenPt, item, point.X, point.Y));
            }

            // Per-point brushes or per-point dimming force one DrawLine per segment instead of a
            // single geometry.
            var needsIndividualSegments = hasPointBrush || useIndividualHighlight;

            // Whole-series opacity is pushed only when it is meaningfully below 1, using the same
            // 1e-3 tolerance as elsewhere.
            using var opacityState = opacity < 1d - 1e-3 ? context.PushOpacity(opacity) : default;

            // Draw Lines
            if (needsIndividualSegments)
            {
                // Segment i runs from point i-1 to point i. It takes the brush resolved from point
                // i's item and, under per-point highlight, point i's opacity.
                for (int i = 1; i < mappedPoints.Count; i++)
                {
                    var segPen = PenCache.GetPen(ResolvePointBrush(mappedPoints[i].Item, series.PointBrushPath, strokeBrush), series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                    var segOpacity = GetHighlightDimOpacity(series, i);
                    using var seg = useIndividualHighlight && segOpacity < 1d - 1e-3 ? context.PushOpacity(segOpacity) : default;
                    context.DrawLine(segPen, mappedPoints[i - 1].Point, mappedPoints[i].Point);
                }

                // The closing segment from the last point back to the first uses the first point's
                // brush and opacity index 0.
                if (series.IsClosed && mappedPoints.Count > 1)
                {
                    var last = mappedPoints[mappedPoints.Count - 1];
                    var first = mappedPoints[0];

                    var segPen = PenCache.GetPen(ResolvePointBrush(first.Item, series.PointBrushPath, strokeBrush), series.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
                    var segOpacity = GetHighlightDimOpacity(series, 0);
                    using var seg = useIndividualHighlight && segOpacity < 1d - 1e-3 ? context.PushOpacity(segOpacity) : default;
                    context.DrawLine(segPen, last.Point, first.Point);
                }
            }
            else
            {
                // Without per-point styling the whole series is one unfilled figure stroked once
                // with the series pen.
                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    bool first = true;
                    foreach (var (Point, _, _, _) in mappedPoints)
                    {
                        if (first)
                        {
                            ctx.BeginFigure(Point, false);
                            first = false;
                        }
                        else
                        {
                            ctx.LineTo(Point);
                        }
                    }

                    if (series.IsClosed && !first)
                        ctx.EndFigure(true);
                    else
                        ctx.EndFigure(false);
                }
                context.DrawGeometry(null, pen, geometry);
            }

            // Register hit regions once the animation is nearly complete.
            if (AnimationProgress >= 0.9)
            {
                for (int i = 0; i < mappedPoints.Count; i++)
                {
                    var (Point, Item, X, Y) = mappedPoints[i];
                    // Hit targets are at least 20 px square: a MarkerSize of 6 still gets a 20 by
                    // 20 box centred on the point.
                    var markerSize = Math.Max(series.MarkerSize, 20);
                    var hitRect = new Rect(Point.X - markerSize / 2, Point.Y - markerSize / 2, markerSize, markerSize);

                    // Each region records the series, point index, an angle caption rounded to
                    // whole degrees, the raw Y and the item.
                    if (highlightByX)
                    {
                        HitRegions.Add(new DataPointHitRegion(
                            hitRect,
                            series,
                            i,
                            $"Angle: {X:N0}°",
                            Y,
                            Item));
                    }
                }
            }

            // Draw Markers
            if (series.ShowMarkers)
            {
                // Markers are drawn after the lines so they sit on top. Their radius is MarkerSize
                // / 2, filled with the resolved brush.
                for (int i = 0; i < mappedPoints.Count; i++)
                {
                    var (Point, Item, _, _) = mappedPoints[i];
                    var markerBrush = strokeBrush;
                    if (hasPointBrush)
                        markerBrush = ResolvePointBrush(Item, series.PointBrushPath, markerBrush);

                    // Under per-point highlight each marker is dimmed by its own index's opacity.
                    var markerOpacity = GetHighlightDimOpacity(series, i);
                    using var marker = useIndividualHighlight && markerOpacity < 1d - 1e-3 ? context.PushOpacity(markerOpacity) : default;
                    context.DrawEllipse(markerBrush, null, Point, series.MarkerSize / 2, series.MarkerSize / 2);
                }
            }

            index++;
        }
    }

    /// <summary>
    /// Fast path. It first tries the bucketed reduction, then streams every point into one
    /// geometry. Returns true when the series is drawn or empty. Returns false, drawing nothing, if
    /// any point or mapped result is not finite, so the caller can redraw through the full path.
    /// </summary>
    private bool TryRenderPlainPolarLine(DrawingContext context, PolarLineSeries series, Point center, double radius,
        double minVal, double range, IPen pen, double opacity)
    {
        if (TryRenderBucketedPolarLine(context, series, center, radius, minVal, range, pen, opacity))
            return true;

        using var enumerator = series.GetDataPoints().GetEnumerator();
        // An empty series counts as drawn; the caller still advances the palette index.
        if (!enumerator.MoveNext())
            return true;

        // Chart-wide and per-series animation progress combine multiplicatively, as in the full
        // path.
        var progress = AnimationProgress * series.AnimationProgress;
        if (!TryMapPlainPolarSpanPoint(enumerator.Current, center, radius, minVal, range, progress, out var firstPoint))
            return false;

        var geometry = new StreamGeometry();
        bool failed = false;
        using (var ctx = geometry.Open())
        {
            ctx.BeginFigure(firstPoint, false);
            while (enumerator.MoveNext())
            {
                if (!TryMapPlainPolarSpanPoint(enumerator.Current, center, radius, minVal, range, progress, out var screenPoint))
                {
                    failed = true;
                    break;
                }

                ctx.LineTo(screenPoint);
            }
            // The figure is closed only when the series asks for it and every point mapped; on
            // failure the geometry is discarded anyway.
            ctx.EndFigure(series.IsClosed && !failed);
        }

        if (failed)
            return false;

        using var opacityState = opacity < 1d - 1e-3 ? context.PushOpacity(opacity) : default;
        context.DrawGeometry(null, pen, geometry);
        return true;
    }

    /// <summary>
    /// Draws a reduced polyline for dense data. A series with a point reader is sampled by index.
    /// Otherwise ItemsSource must be an ICollection of at least two items whose count is dense
    /// against the circumference. Returns false to let the caller stream the points instead.
    /// </summary>
    private bool TryRenderBucketedPolarLine(DrawingContext context, PolarLineSeries series, Point center, double radius,
        double minVal, double range, IPen pen, double opacity)
    {
        if (series.TryGetPointReader(out var reader))
            return TryRenderPlainPolarSpan(context, reader, series.IsClosed, series.AnimationProgress,
                center, radius, minVal, range, pen, opacity);

        if (series.ItemsSource is not ICollection collection || collection.Count < 2 || radius <= 0)
            return false;

        // Reduce each bucket of consecutive points to its first, minimum, maximum and last point,
        // keeping them in their original order.
        var circumference = Math.Max(1.0, 2.0 * Math.PI * radius);
        // The circumference, never below 1 px, sets how many points the ring can show; sparse data
        // is left to the plain streaming path.
        if (!ChartPointMath.IsDataDense(collection.Count, circumference, 1.0))
            return false;

        // bucketCount is used as the number of consecutive source points gathered into each
        // bucket.
        var bucketCount = ChartPointMath.ComputeSampleStep(collection.Count, circumference, 1.0);
        var progress = AnimationProgress * series.AnimationProgress;
        // The shared buffer is cleared before use and on every failure, so no stale points reach a
        // later draw.
        var points = PointBuffer;
        points.Clear();

        using var enumerator = series.GetDataPoints().GetEnumerator();
        int sourceIndex = 0;
        // Source index of the last point added, so a point is not appended twice, for example in a
        // one-point bucket where first and last coincide.
        int lastAddedIndex = -1;
        while (sourceIndex < collection.Count)
        {
            int firstIndex = -1, lastIndex = -1, minIndex = -1, maxIndex = -1;
            Point firstPoint = default, lastPoint = default, minPoint = default, maxPoint = default;
            double minY = double.PositiveInfinity, maxY = double.NegativeInfinity;
            int visited = 0;

            // The collection's Count bounds the walk, but the enumerator may yield fewer points;
            // running out ends the bucket early.
            for (; visited < bucketCount && sourceIndex < collection.Count; visited++, sourceIndex++)
            {
                if (!enumerator.MoveNext())
                    break;

                var point = enumerator.Current;
                // One non-finite point abandons the whole reduction. The plain streaming path then
                // meets the same point and fails too, which sends the series to the full path.
                if (!double.IsFinite(point.X) || !double.IsFinite(point.Y))
                {
                    points.Clear();
                    return false;
                }

                if (visited == 0)
                {
                    firstIndex = sourceIndex;
                    firstPoint = point;
                }

                lastIndex = sourceIndex;
                lastPoint = point;

                if (point.Y < minY)
                {
                    minY = point.Y;
                    minIndex = sourceIndex;
                    minPoint = point;
                }

                if (point.Y > maxY)
                {
                    maxY = point.Y;
                    maxIndex = sourceIndex;
                    maxPoint = point;
                }
            }

            // No points read means the enumerator is exhausted, so no further buckets are
            // attempted.
            if (visited == 0)
                break;

            if (!TryAddPlainPolarSpanPoint(firstIndex, firstPoint))
            {
                points.Clear();
                return false;
            }

            // The two extremes are added in source order so the polyline keeps the data's
            // sequence. For Y values 5, 9, 1, 4 at indices 0 to 3 the output is index 0, max at 1,
            // min at 2, then last at 3.
            if (minIndex < maxIndex)
            {
                if (!TryAddBucketExtremum(minIndex, minPoint, firstIndex, lastIndex) ||
                    !TryAddBucketExtremum(maxIndex, maxPoint, firstIndex, lastIndex))
                {
                    points.Clear();
                    return false;
                }
            }
            else
            {
                if (!TryAddBucketExtremum(maxIndex, maxPoint, firstIndex, lastIndex) ||
                    !TryAddBucketExtremum(minIndex, minPoint, firstIndex, lastIndex))
                {
                    points.Clear();
                    return false;
                }
            }

            if (!TryAddPlainPolarSpanPoint(lastIndex, lastPoint))
            {
                points.Clear();
                return false;
            }
        }

        // A polyline needs at least two points; otherwise the caller draws the series another way.
        if (points.Count < 2)
        {
            points.Clear();
            return false;
        }

        DrawPolarPolyline(context, points, pen, series.IsClosed, opacity);
        return true;

        // Local helpers share points, progress and lastAddedIndex with the loop above.
        bool TryAddBucketExtremum(int pointIndex, Point polarPoint, int bucketFirstIndex, int bucketLastIndex)
        {
            // An extremum that is unset (-1) or is already the bucket's first or last point adds
            // nothing and is not a failure.
            if (pointIndex < 0 || pointIndex == bucketFirstIndex || pointIndex == bucketLastIndex)
                return true;

            return TryAddPlainPolarSpanPoint(pointIndex, polarPoint);
        }

        bool TryAddPlainPolarSpanPoint(int pointIndex, Point polarPoint)
        {
            if (pointIndex < 0 || pointIndex == lastAddedIndex)
                return true;

            if (!TryMapPlainPolarSpanPoint(polarPoint, center, radius, minVal, range, progress, out var screenPoint))
                return false;

            points.Add(screenPoint);
            lastAddedIndex = pointIndex;
            return true;
        }
    }

    /// <summary>
    /// Same first, min, max, last reduction as the enumerator version, but reading points by index
    /// from the reader. Any unreadable index or non-finite value clears the buffer and returns
    /// false.
    /// </summary>
    private bool TryRenderPlainPolarSpan(DrawingContext context, PolarPointReaderBase pointsView,
        bool isClosed, double seriesAnimationProgress, Point center, double radius,
        double minVal, double range, IPen pen, double opacity)
    {
        if (pointsView.Length < 2 || radius <= 0)
            return false;

        var circumference = Math.Max(1.0, 2.0 * Math.PI * radius);
        if (!ChartPointMath.IsDataDense(pointsView.Length, circumference, 1.0))
            return false;

        var bucketCount = ChartPointMath.ComputeSampleStep(pointsView.Length, circumference, 1.0);
        var progress = AnimationProgress * seriesAnimationProgress;
        var points = PointBuffer;
        points.Clear();

        int lastAddedIndex = -1;
        // Buckets step by bucketCount from index 0; the last bucket may be shorter. With 10 points
        // and a step of 4, the buckets are 0–3, 4–7 and 8–9.
        for (int bucketFirst = 0; bucketFirst < pointsView.Length; bucketFirst += bucketCount)
        {
            int firstIndex = -1, lastIndex = -1, minIndex = -1, maxIndex = -1;
            Point firstPoint = default, lastPoint = default, minPoint = default, maxPoint = default;
            double minY = double.PositiveInfinity, maxY = double.NegativeInfinity;
            int bucketEnd = Math.Min(bucketFirst + bucketCount, pointsView.Length);

            for (int i = bucketFirst; i < bucketEnd; i++)
            {
                if (!pointsView.TryGetPointAtIndex(i, out var point) || !double.IsFinite(point.X) || !double.IsFinite(point.Y))
                {
                    points.Clear();
                    return false;
                }

                if (i == bucketFirst)
                {
                    firstIndex = i;
                    firstPoint = point;
                }

                lastIndex = i;
                lastPoint = point;

                if (point.Y < minY)
                {
                    minY = point.Y;
                    minIndex = i;
                    minPoint = point;
                }

                if (point.Y > maxY)
                {
                    maxY = point.Y;
                    maxIndex = i;
                    maxPoint = point;
                }
            }

            if (!TryAddPlainPolarSpanPoint(firstIndex, firstPoint))
            {
                points.Clear();
                return false;
            }

            // Extremes are added in source order, as in the enumerator version.
            if (minIndex < maxIndex)
            {
                if (!TryAddBucketExtremum(minIndex, minPoint, firstIndex, lastIndex) ||
                    !TryAddBucketExtremum(maxIndex, maxPoint, firstIndex, lastIndex))
                {
                    points.Clear();
                    return false;
                }
            }
            else
            {
                if (!TryAddBucketExtremum(maxIndex, maxPoint, firstIndex, lastIndex) ||
                    !TryAddBucketExtremum(minIndex, minPoint, firstIndex, lastIndex))
                {
                    points.Clear();
                    return false;
                }
            }

            if (!TryAddPlainPolarSpanPoint(lastIndex, lastPoint))
            {
                points.Clear();
                return false;
            }
        }

        if (points.Count < 2)
        {
            points.Clear();
            return false;
        }

        DrawPolarPolyline(context, points, pen, isClosed, opacity);
        return true;

        bool TryAddBucketExtremum(int pointIndex, Point polarPoint, int bucketFirstIndex, int bucketLastIndex)
        {
            if (pointIndex < 0 || pointIndex == bucketFirstIndex || pointIndex == bucketLastIndex)
                return true;

            return TryAddPlainPolarSpanPoint(pointIndex, polarPoint);
        }

        bool TryAddPlainPolarSpanPoint(int pointIndex, Point polarPoint)
        {
            if (pointIndex < 0 || pointIndex == lastAddedIndex)
                return true;

            if (!TryMapPlainPolarSpanPoint(polarPoint, center, radius, minVal, range, progress, out var screenPoint))
                return false;

            points.Add(screenPoint);
            lastAddedIndex = pointIndex;
            return true;
        }
    }

    /// <summary>
    /// Strokes the collected points as one unfilled figure. Reads points[0], so callers pass at
    /// least two points.
    /// </summary>
    private static void DrawPolarPolyline(DrawingContext context, List<Point> points, IPen pen, bool isClosed, double opacity)
    {
        var geometry = new StreamGeometry();
        using (var ctx = geometry.Open())
        {
            ctx.BeginFigure(points[0], false);
            for (int i = 1; i < points.Count; i++)
                ctx.LineTo(points[i]);
            ctx.EndFigure(isClosed);
        }

        // Opacity is pushed only when meaningfully below 1, matching the other drawing paths.
        using var opacityState = opacity < 1d - 1e-3 ? context.PushOpacity(opacity) : default;
        context.DrawGeometry(null, pen, geometry);
    }

    /// <summary>
    /// Maps a data point to screen space with the same formula as the full path, taking the
    /// combined animation progress as a parameter. Returns false for non-finite input or output.
    /// </summary>
    private bool TryMapPlainPolarSpanPoint(Point point, Point center, double radius, double minVal, double range,
        double progress, out Point screenPoint)
    {
        if (!double.IsFinite(point.X) || !double.IsFinite(point.Y))
        {
            screenPoint = default;
            return false;
        }

        var angleDegrees = StartAngle + point.X;
        var angleRadians = angleDegrees * Math.PI / 180.0;
        var normalizedRadius = (point.Y - minVal) / range * radius * progress;

        screenPoint = new Point(
            center.X + normalizedRadius * Math.Cos(angleRadians),
            center.Y + normalizedRadius * Math.Sin(angleRadians));

        // Finite inputs can still produce an infinite position, for example a very large Y divided
        // by a tiny range, so the result is checked as well.
        return double.IsFinite(screenPoint.X) && double.IsFinite(screenPoint.Y);
    }
}
