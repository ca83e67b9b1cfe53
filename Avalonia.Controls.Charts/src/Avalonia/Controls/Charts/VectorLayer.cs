using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls.Charts;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Data;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a map layer that draws vector geometries such as lines, arcs, circles, polygons, and polylines.
/// All coordinates are mapped to the selected source/world bounds rather than to the full world extent.
/// </summary>
public class VectorLayer : MapLayer
{
    /// <summary>
    /// Identifies the <see cref="Lines"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IList<MapLine>> LinesProperty =
        AvaloniaProperty.Register<VectorLayer, IList<MapLine>>(nameof(Lines));

    /// <summary>
    /// Identifies the <see cref="Arcs"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IList<MapArc>> ArcsProperty =
        AvaloniaProperty.Register<VectorLayer, IList<MapArc>>(nameof(Arcs));

    /// <summary>
    /// Identifies the <see cref="Circles"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IList<MapCircle>> CirclesProperty =
        AvaloniaProperty.Register<VectorLayer, IList<MapCircle>>(nameof(Circles));

    /// <summary>
    /// Identifies the <see cref="IsLineAnimationEnabled"/> styled property.
    /// </summary>
    public static readonly StyledProperty<bool> IsLineAnimationEnabledProperty =
        AvaloniaProperty.Register<VectorLayer, bool>(nameof(IsLineAnimationEnabled), defaultValue: true);

    /// <summary>
    /// Identifies the <see cref="Polygons"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IList<MapPolygon>> PolygonsProperty =
        AvaloniaProperty.Register<VectorLayer, IList<MapPolygon>>(nameof(Polygons));

    /// <summary>
    /// Identifies the <see cref="Polylines"/> styled property.
    /// </summary>
    public static readonly StyledProperty<IList<MapPolyline>> PolylinesProperty =
        AvaloniaProperty.Register<VectorLayer, IList<MapPolyline>>(nameof(Polylines));

    /// <summary>
    /// Gets or sets the collection of lines rendered by the layer.
    /// </summary>
    public IList<MapLine> Lines
    {
        get => GetValue(LinesProperty);
        set => SetValue(LinesProperty, value);
    }

    /// <summary>
    /// Gets or sets the collection of arcs rendered by the layer.
    /// </summary>
    public IList<MapArc> Arcs
    {
        get => GetValue(ArcsProperty);
        set => SetValue(ArcsProperty, value);
    }

    /// <summary>
    /// Gets or sets the collection of circles rendered by the layer.
    /// </summary>
    public IList<MapCircle> Circles
    {
        get => GetValue(CirclesProperty);
        set => SetValue(CirclesProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether line, arc, and polyline animations are enabled.
    /// </summary>
    public bool IsLineAnimationEnabled
    {
        get => GetValue(IsLineAnimationEnabledProperty);
        set => SetValue(IsLineAnimationEnabledProperty, value);
    }

    /// <summary>
    /// Gets or sets the collection of polygons rendered by the layer.
    /// </summary>
    public IList<MapPolygon> Polygons
    {
        get => GetValue(PolygonsProperty);
        set => SetValue(PolygonsProperty, value);
    }

    /// <summary>
    /// Gets or sets the collection of polylines rendered by the layer.
    /// </summary>
    public IList<MapPolyline> Polylines
    {
        get => GetValue(PolylinesProperty);
        set => SetValue(PolylinesProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VectorLayer"/> class.
    /// </summary>
    public VectorLayer()
    {
        // Each collection starts as an observable list, so items added later raise collection
        // changes and get resubscribed; the assignments also fire OnPropertyChanged, which runs
        // ResubscribeVectorItems once per list.
        Lines = new AvaloniaList<MapLine>();
        Arcs = new AvaloniaList<MapArc>();
        Circles = new AvaloniaList<MapCircle>();
        Polygons = new AvaloniaList<MapPolygon>();
        Polylines = new AvaloniaList<MapPolyline>();
    }

    /// <summary>
    /// Handles property changes and updates subscriptions for vector collections and geometry properties.
    /// </summary>
    /// <param name="change">The details about the property change.</param>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Replacing a whole collection drops the old list's handlers and subscribes the new list
        // and its items, then invalidates bounds and hit testing as well as visuals, since every
        // geometry may have moved.
        if (change.Property == LinesProperty)
        {
            ResubscribeVectorItems();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == ArcsProperty)
        {
            ResubscribeVectorItems();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == CirclesProperty)
        {
            ResubscribeVectorItems();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == PolygonsProperty)
        {
            ResubscribeVectorItems();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == PolylinesProperty)
        {
            ResubscribeVectorItems();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == IsLineAnimationEnabledProperty)
        {
            // The animation flag changes only how geometry is drawn, not where it lies, so a
            // visual-only invalidation is enough.
            Invalidate();
        }
    }

    /// <summary>
    /// Called when the layer is attached to a map and creates subscriptions for observable vector collections.
    /// </summary>
    protected override void OnAttachedToMap()
    {
        base.OnAttachedToMap();
        // Subscriptions are rebuilt here because Detach clears them; without this, a layer moved
        // to a new map would stop reacting to item edits.
        ResubscribeVectorItems();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
    }

    /// <summary>
    /// Called when the layer is detached from the map and removes all active subscriptions.
    /// </summary>
    protected override void OnDetachedFromMap()
    {
        // Subscriptions are cleared before the base call so no handler can invalidate a layer that
        // has already left the map.
        ClearMapSubscriptions();
        base.OnDetachedFromMap();
    }

    private void ResubscribeVectorItems()
    {
        // The rebuild always starts from empty, so calling this repeatedly never stacks duplicate
        // handlers on the same source.
        ClearMapSubscriptions();

        // After a detach nothing is observed; before the first attach, ShouldObserveSubscriptions
        // is true, so a layer built up in code or XAML still tracks its items.
        if (!ShouldObserveSubscriptions)
        {
            return;
        }

        SubscribeCollection(Lines);
        SubscribeCollection(Arcs);
        SubscribeCollection(Circles);
        SubscribeCollection(Polygons);
        SubscribeCollection(Polylines);

        // Null collections are skipped; a null item inside a list reaches ObservePropertyChanged,
        // which ignores null sources.
        if (Lines != null) { foreach (var line in Lines) { SubscribeLine(line); } }
        if (Arcs != null) { foreach (var arc in Arcs) { SubscribeArc(arc); } }
        if (Circles != null) { foreach (var circle in Circles) { SubscribeCircle(circle); } }
        if (Polygons != null) { foreach (var polygon in Polygons) { SubscribePolygon(polygon); } }
        if (Polylines != null) { foreach (var polyline in Polylines) { SubscribePolyline(polyline); } }
    }

    private void SubscribeCollection(object? collection)
    {
        if (collection is System.Collections.Specialized.INotifyCollectionChanged observable)
        {
            ObserveCollectionChanged(observable, OnCollectionChanged);
        }
    }

    private void SubscribeLine(MapLine line)
        => ObservePropertyChanged(line, OnVectorPropertyChanged);

    private void SubscribeArc(MapArc arc)
        => ObservePropertyChanged(arc, OnVectorPropertyChanged);

    private void SubscribeCircle(MapCircle circle)
        => ObservePropertyChanged(circle, OnVectorPropertyChanged);

    private void SubscribePolygon(MapPolygon polygon)
    {
        ObservePropertyChanged(polygon, OnVectorPropertyChanged);
        // Polygon and polyline vertices are observed one by one, so moving a single MapLatLng
        // redraws the layer without replacing the list.
        SubscribePoints(polygon.Points);
    }

    private void SubscribePolyline(MapPolyline polyline)
    {
        ObservePropertyChanged(polyline, OnVectorPropertyChanged);
        SubscribePoints(polyline.Points);
    }

    private void SubscribePoints(IList<MapLatLng>? points)
    {
        // Only lists implementing INotifyCollectionChanged are observed; a plain array or List
        // still draws but adding points to it is not noticed.
        SubscribeCollection(points);
        if (points == null) { return; }
        foreach (var p in points) { SubscribeMapLatLng(p); }
    }

    private void SubscribeMapLatLng(MapLatLng point)
        => ObservePropertyChanged(point, OnMapLatLngPropertyChanged);

    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Any add, remove or reset rebuilds every subscription rather than adjusting just the
        // changed items, which is simple but costs time proportional to all items and points.
        ResubscribeVectorItems();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
    }

    private void OnVectorPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Replacing a shape's Points list needs a full rebuild so the new list and its vertices
        // are observed; other property changes only need invalidation.
        if (sender is MapPolygon && e.Property == MapPolygon.PointsProperty ||
            sender is MapPolyline && e.Property == MapPolyline.PointsProperty)
        {
            ResubscribeVectorItems();
        }

        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
    }

    private void OnMapLatLngPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.HitTest);
    }

    /// <summary>
    /// Calculates the screen-space bounds of all rendered vector geometries in the layer.
    /// </summary>
    /// <returns>
    /// A <see cref="Rect"/> containing the minimum and maximum screen-space coordinates of the layer's geometries,
    /// or <see langword="null"/> when the layer has no renderable vector items.
    /// </returns>
    public override Rect? GetLayerBounds()
    {
        // Starting min at MaxValue and max at MinValue means the first point checked sets all four
        // extents.
        double minX = double.MaxValue, minY = double.MaxValue;
        double maxX = double.MinValue, maxY = double.MinValue;
        bool hasItems = false;

        void CheckPoint(double lat, double lon)
        {
            // Maps longitude -180..180 to 0..200 and latitude 90..-90 to 0..100, a fixed 2:1
            // equirectangular box; for example lon 0, lat 0 gives (100, 50).
            var px = (lon + 180.0) * (200.0 / 360.0);
            var py = (90.0 - lat) * (100.0 / 180.0);
            if (px < minX) { minX = px; }
            if (py < minY) { minY = py; }
            if (px > maxX) { maxX = px; }
            if (py > maxY) { maxY = py; }
            hasItems = true;
        }

        if (Lines != null) { foreach (var l in Lines) { CheckPoint(l.FromLatitude, l.FromLongitude); CheckPoint(l.ToLatitude, l.ToLongitude); } }
        if (Arcs != null) { foreach (var a in Arcs) { CheckPoint(a.FromLatitude, a.FromLongitude); CheckPoint(a.ToLatitude, a.ToLongitude); } }
        if (Circles != null) { foreach (var c in Circles) { CheckPoint(c.Latitude, c.Longitude); } }
        if (Polygons != null) { foreach (var p in Polygons) { if (p.Points != null) { foreach (var pt in p.Points) { CheckPoint(pt.Latitude, pt.Longitude); } } } }
        if (Polylines != null) { foreach (var p in Polylines) { if (p.Points != null) { foreach (var pt in p.Points) { CheckPoint(pt.Latitude, pt.Longitude); } } } }

        if (hasItems)
        {
            // Math.Max keeps width and height non-negative; a single point yields a zero-size rect
            // at that point rather than null.
            return new Rect(minX, minY, Math.Max(0, maxX - minX), Math.Max(0, maxY - minY));
        }
        return null;
    }

    /// <summary>
    /// Renders the visible vector geometries in the supplied chart area according to the configured animation progress.
    /// </summary>
    /// <param name="context">The drawing context used to render the layer.</param>
    /// <param name="chartArea">The screen bounds of the chart area used for rendering.</param>
    /// <param name="animationProgress">The animation progress for the rendered geometry.</param>
    public override void Render(DrawingContext context, Rect chartArea, double animationProgress)
    {
        if (!IsVisible) return;

        // Ease-out curve: progress 0.5 gives 1 - 0.25 = 0.75, so shapes grow fast then settle;
        // with animation off everything draws at full size.
        double lineProgress = IsLineAnimationEnabled 
            ? 1.0 - Math.Pow(1.0 - animationProgress, 2)
            : 1.0;

        using (context.PushOpacity(Opacity))
        {
            // Render polygons first (background)
            foreach (var poly in Polygons ?? new List<MapPolygon>())
            {
                RenderPolygon(context, chartArea, poly, lineProgress);
            }

            // Render circles
            foreach (var circ in Circles ?? new List<MapCircle>())
            {
                RenderCircle(context, chartArea, circ, lineProgress);
            }

            // Render lines
            foreach (var line in Lines ?? new List<MapLine>())
            {
                RenderLine(context, chartArea, line, lineProgress);
            }

            // Render arcs
            foreach (var arc in Arcs ?? new List<MapArc>())
            {
                RenderArc(context, chartArea, arc, lineProgress);
            }

            // Render polylines
            foreach (var pline in Polylines ?? new List<MapPolyline>())
            {
                RenderPolyline(context, chartArea, pline, lineProgress);
            }
        }
    }

    private void RenderPolygon(DrawingContext context, Rect chartArea, MapPolygon polygon, double progress)
    {
        // A polygon needs at least three vertices to enclose an area; fewer draws nothing.
        if (polygon.Points == null || polygon.Points.Count < 3) return;

        var geometry = new StreamGeometry();
        using (var streamContext = geometry.Open())
        {
            var first = polygon.Points[0];
            var firstPoint = MapProjection.LatLonToScreen(first.Latitude, first.Longitude, chartArea, CachedBounds);
            // If the first vertex cannot be projected the figure has no start point, so the whole
            // polygon is skipped; later unprojectable vertices are just left out.
            if (double.IsNaN(firstPoint.X) || double.IsNaN(firstPoint.Y)) return;
            streamContext.BeginFigure(firstPoint, true);
            
            for (int i = 1; i < polygon.Points.Count; i++)
            {
                var pt = polygon.Points[i];
                var screenPt = MapProjection.LatLonToScreen(pt.Latitude, pt.Longitude, chartArea, CachedBounds);
                if (!double.IsNaN(screenPt.X) && !double.IsNaN(screenPt.Y))
                {
                    streamContext.LineTo(screenPt, true);
                }
            }
            // Closing the figure joins the last vertex back to the first, so callers need not
            // repeat the first point.
            streamContext.EndFigure(true);
        }

        IBrush fill = polygon.Fill ?? SolidBrushCache.GetSolidBrush(Color.FromArgb(80, 33, 150, 243), 1.0);
        Pen? pen = polygon.Stroke != null ? PenCache.GetPen(polygon.Stroke, polygon.StrokeThickness, null, PenLineCap.Round, PenLineJoin.Miter) : null;
        context.DrawGeometry(fill, pen, geometry);
    }

    private void RenderCircle(DrawingContext context, Rect chartArea, MapCircle circle, double progress)
    {
        var center = MapProjection.LatLonToScreen(circle.Latitude, circle.Longitude, chartArea, CachedBounds);
        if (double.IsNaN(center.X) || double.IsNaN(center.Y)) return;

        // The radius grows with progress; at progress 0 the circle has zero radius.
        double radius = circle.Radius * progress;

        IBrush fill = circle.Fill ?? SolidBrushCache.GetSolidBrush(Color.FromArgb(60, 33, 150, 243), 1.0);
        Pen? pen = circle.Stroke != null ? PenCache.GetPen(circle.Stroke, circle.StrokeThickness, null, PenLineCap.Round, PenLineJoin.Miter) : null;
        context.DrawEllipse(fill, pen, center, radius, radius);
    }

    private void RenderLine(DrawingContext context, Rect chartArea, MapLine line, double progress)
    {
        var start = MapProjection.LatLonToScreen(line.FromLatitude, line.FromLongitude, chartArea, CachedBounds);
        var end = MapProjection.LatLonToScreen(line.ToLatitude, line.ToLongitude, chartArea, CachedBounds);

        if (double.IsNaN(start.X) || double.IsNaN(start.Y) || double.IsNaN(end.X) || double.IsNaN(end.Y)) return;

        // The line is revealed by moving its end along the straight segment; at progress 0.5 it
        // reaches the midpoint.
        var animatedEnd = new Point(
            start.X + (end.X - start.X) * progress,
            start.Y + (end.Y - start.Y) * progress);

        var pen = PenCache.GetPen(
            line.Stroke ?? Brushes.DodgerBlue,
            line.StrokeThickness,
            line.StrokeDashStyle,
            PenLineCap.Round,
            PenLineJoin.Miter);

        context.DrawLine(pen, start, animatedEnd);
    }

    private void RenderArc(DrawingContext context, Rect chartArea, MapArc arc, double progress)
    {
        var start = MapProjection.LatLonToScreen(arc.FromLatitude, arc.FromLongitude, chartArea, CachedBounds);
        var end = MapProjection.LatLonToScreen(arc.ToLatitude, arc.ToLongitude, chartArea, CachedBounds);

        if (double.IsNaN(start.X) || double.IsNaN(start.Y) || double.IsNaN(end.X) || double.IsNaN(end.Y)) return;

        var pen = PenCache.GetPen(
            arc.Stroke ?? Brushes.DodgerBlue,
            arc.StrokeThickness,
            arc.StrokeDashStyle,
            PenLineCap.Round,
            PenLineJoin.Miter);

        var dist = Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Y - start.Y, 2));
        double midX = (start.X + end.X) / 2;
        double midYTarget = (start.Y + end.Y) / 2;
        // Curvature scales with chord length, so longer arcs bow further; a chord of 200 with
        // curvature 0.3 lifts the control point 60 units. Negative curvature bends the arc
        // downward.
        double curveOffset = dist * arc.Curvature;

        // Control point above the midpoint of the chord
        var controlPoint = new Point(midX, midYTarget - curveOffset);

        var geometry = new StreamGeometry();
        using (var streamContext = geometry.Open())
        {
            streamContext.BeginFigure(start, false);
            
            // End point: the point on the full quadratic curve at the animation progress
            double t = progress;
            // Evaluates the quadratic Bezier B(t) = (1-t)^2 P0 + 2(1-t)t P1 + t^2 P2 for the
            // current end point.
            double currentEndX = (1 - t) * (1 - t) * start.X + 2 * (1 - t) * t * controlPoint.X + t * t * end.X;
            double currentEndY = (1 - t) * (1 - t) * start.Y + 2 * (1 - t) * t * controlPoint.Y + t * t * end.Y;

            // The control point is scaled toward the start by t, so partial arcs trace a
            // trimmed copy of the final curve.
            var partialControl = new Point(start.X + t * (controlPoint.X - start.X), start.Y + t * (controlPoint.Y - start.Y));
            streamContext.QuadraticBezierTo(partialControl, new Point(currentEndX, currentEndY), true);
        }

        context.DrawGeometry(null, pen, geometry);
    }

    private void RenderPolyline(DrawingContext context, Rect chartArea, MapPolyline polyline, double progress)
    {
        // A polyline needs two points to form at least one segment.
        if (polyline.Points == null || polyline.Points.Count < 2) return;

        var geometry = new StreamGeometry();
        using (var streamContext = geometry.Open())
        {
            var first = polyline.Points[0];
            var firstPoint = MapProjection.LatLonToScreen(first.Latitude, first.Longitude, chartArea, CachedBounds);
            if (double.IsNaN(firstPoint.X) || double.IsNaN(firstPoint.Y)) return;
            // The figure is left open, unlike polygons, so no closing segment is drawn.
            streamContext.BeginFigure(firstPoint, false);
            
            for (int i = 1; i < polyline.Points.Count; i++)
            {
                var pt = polyline.Points[i];
                var screenPt = MapProjection.LatLonToScreen(pt.Latitude, pt.Longitude, chartArea, CachedBounds);
                if (!double.IsNaN(screenPt.X) && !double.IsNaN(screenPt.Y))
                {
                    streamContext.LineTo(screenPt, true);
                }
            }
        }

        var pen = PenCache.GetPen(
            polyline.Stroke ?? Brushes.DodgerBlue,
            polyline.StrokeThickness,
            polyline.StrokeDashStyle,
            PenLineCap.Round,
            PenLineJoin.Miter);

        context.DrawGeometry(null, pen, geometry);
    }
}
