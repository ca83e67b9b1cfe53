/*
 * Draws a series as one marker per data point, optionally joined by straight connector lines, and
 * records hit regions and render counts. RenderSeries first offers the work to
 * SeriesRenderer.DrawDotPlotSeries and draws itself only when that returns false. It asks the
 * chart for positioned points, then draws connectors in a first pass so dots paint over them, and
 * dots, labels and hit regions in a second. A point with a non-finite coordinate is skipped in
 * both passes and breaks the connector chain.
 */
namespace Avalonia.Controls.Charts;

public class DotPlotSeries : CartesianSeries
{
    public static readonly StyledProperty<double> DotSizeProperty =
        AvaloniaProperty.Register<DotPlotSeries, double>(nameof(DotSize), 10.0);

    public static readonly StyledProperty<bool> ShowConnectorLinesProperty =
        AvaloniaProperty.Register<DotPlotSeries, bool>(nameof(ShowConnectorLines), false);

    public static readonly StyledProperty<double> ConnectorThicknessProperty =
        AvaloniaProperty.Register<DotPlotSeries, double>(nameof(ConnectorThickness), 1.0);

    static DotPlotSeries()
    {
        // Dots are drawn as markers, so this series shows markers unless ShowMarkers is turned
        // off; then only connectors, labels and hit regions remain.
        ShowMarkersProperty.OverrideDefaultValue<DotPlotSeries>(true);

        AffectsRender<DotPlotSeries>(
            DotSizeProperty,
            ShowConnectorLinesProperty,
            ConnectorThicknessProperty);
    }

    public double DotSize
    {
        get => GetValue(DotSizeProperty);
        set => SetValue(DotSizeProperty, value);
    }

    public bool ShowConnectorLines
    {
        get => GetValue(ShowConnectorLinesProperty);
        set => SetValue(ShowConnectorLinesProperty, value);
    }

    public double ConnectorThickness
    {
        get => GetValue(ConnectorThicknessProperty);
        set => SetValue(ConnectorThicknessProperty, value);
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        if (global::SeriesRenderer.DrawDotPlotSeries(in context, this))
        {
            return;
        }

        var points = context.Chart.CreateSeriesPoints(context.PlotArea, this, context.Categories, context.AxisMin, context.AxisMax, context.CategoryMap, context.MinX, context.MaxX, true, false, false);
        // With no points the chart is notified and the method returns before drawing or recording
        // diagnostics.
        if (points.Count == 0)
        {
            context.Chart.NotifyNoRenderablePoints();
            return;
        }

        // With a PointBrushPath, each dot and each connector resolves its own brush; a connector
        // takes the brush of the point it ends at.
        var useConditionalColoring = !string.IsNullOrEmpty(PointBrushPath);
        var dashStyle = StrokeDashStyle;
        int renderedDotCount = 0;
        int connectorCount = 0;
        bool collectHitRegions = context.Chart.HasSeriesPointerInteractions(this);

        // Draw connector lines first (behind dots).
        // Reset last-finite on Ignore-gap NaN-Y sentinels so the connector
        // does not span across a gap.
        if (ShowConnectorLines && points.Count >= 2)
        {
            Point? lastFinite = null;
            for (int i = 0; i < points.Count; i++)
            {
                var pt = points[i].position;
                if (!IsFinitePoint(pt))
                {
                    // Clearing lastFinite breaks the chain at a gap: for positions A, NaN, B, C
                    // only the B–C segment is drawn.
                    lastFinite = null;
                    continue;
                }
                if (lastFinite.HasValue)
                {
                    var connectorBrush = useConditionalColoring
                        ? context.Chart.ResolvePointBrush(points[i].brushTag, PointBrushPath, context.FillBrush)
                        : context.FillBrush;
                    var connectorPen = PenCache.GetPen(connectorBrush, ConnectorThickness, dashStyle, StrokeLineCap, StrokeLineJoin);
                    context.DrawingContext.DrawLine(connectorPen, lastFinite.Value, pt);
                    connectorCount++;
                }
                lastFinite = pt;
            }
        }

        // Draw dots
        foreach (var point in points)
        {
            var position = point.position;
            if (!IsFinitePoint(position))
            {
                continue;
            }
            var fillBrush = context.FillBrush;
            if (useConditionalColoring)
            {
                fillBrush = context.Chart.ResolvePointBrush(point.brushTag, PointBrushPath, context.FillBrush);
            }

            if (ShowMarkers)
            {
                context.Chart.DrawSeriesMarker(context.DrawingContext, position, this, fillBrush, Stroke ?? context.FillBrush, DotSize, dashStyle: dashStyle, markerShape: MarkerShape);
            }

            if (ShowLabels)
            {
                context.Chart.DrawDataLabel(context.DrawingContext, position, point.tooltip, point.label, this);
            }

            if (collectHitRegions)
            {
                // The hit box is at least 30 units wide so small dots stay easy to hover or click:
                // DotSize 10 gives a 30×30 square centred on the dot, and DotSize 40 gives 40×40.
                var dotSize = Math.Max(30.0, DotSize);
                var pointRect = new Rect(
                    position.X - dotSize / 2,
                    position.Y - dotSize / 2,
                    dotSize,
                    dotSize);
                context.Chart.HitRegions.Add(new DataPointHitRegion(
                    pointRect,
                    this,
                    point.index,
                    point.tooltip,
                    point.label,
                    point.brushTag));
            }
            // A finite dot is counted even when ShowMarkers is off.
            renderedDotCount++;
        }

        if (context.Chart.AreRenderDiagnosticsEnabled)
        {
            context.Chart.RecordRenderedDataPoints(renderedDotCount);
            // Decimated points are those the chart returned minus the dots drawn; the geometry
            // count adds connectors to dots.
            context.Chart.RecordDecimatedDataPoints(points.Count, renderedDotCount);
            context.Chart.RecordRenderGeometry(renderedDotCount + connectorCount);
        }
    }

    private static bool IsFinitePoint(Point p)
    {
        return double.IsFinite(p.X) && double.IsFinite(p.Y);
    }
}
