/*
 * Draws one series of a stacked area chart, where each series in a stack group fills the band
 * between the running total of the series before it and that total plus its own values. The first
 * group member to render collects the visible members into chart.RenderCache, and later members
 * reuse that list. A series' position in the list decides which earlier series form its lower
 * edge. SeriesRenderer gets two chances to draw the group or the points itself. Otherwise the band
 * is built as a closed polygon in shared chart buffers and filled with one brush or, when
 * PointBrushPath is set, in per-brush pieces, followed by markers, labels and hit regions.
 */
using System;
using Avalonia;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

public class StackedAreaSeries : CartesianSeries
{
    public static readonly StyledProperty<double> FillOpacityProperty =
        AvaloniaProperty.Register<StackedAreaSeries, double>(nameof(FillOpacity), 0.7);

    public static readonly StyledProperty<string> StackGroupProperty =
        AvaloniaProperty.Register<StackedAreaSeries, string>(nameof(StackGroup), "default");

    static StackedAreaSeries()
    {
        AffectsRender<StackedAreaSeries>(FillOpacityProperty, StackGroupProperty);
    }

    public double FillOpacity
    {
        get => GetValue(FillOpacityProperty);
        set => SetValue(FillOpacityProperty, value);
    }

    public string StackGroup
    {
        get => GetValue(StackGroupProperty);
        set => SetValue(StackGroupProperty, value);
    }

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var dc = context.DrawingContext;
        var chart = context.Chart;
        var plotArea = context.PlotArea;
        var catMap = context.CategoryMap;
        var axMin = context.AxisMin;
        var axMax = context.AxisMax;
        double minX = context.MinX, maxX = context.MaxX;
        // A null StackGroup is treated as "default" here and when other series are matched, so
        // null and unset groups stack together; the prefix keeps area-stack lists apart from other
        // entries in the cache.
        string stackGroupName = StackGroup ?? "default";
        string sAreaGroupCacheKey = $"StackedArea:{stackGroupName}";
        List<StackedAreaSeries> sAreaGroup;
        // The first series of a group to render builds the member list and stores it, and later
        // members read it back. All members therefore share one order: chart.Series filtered to
        // visible StackedAreaSeries of this group. Membership is fixed by whichever series builds
        // the list first.
        if (chart.RenderCache.TryGetValue(sAreaGroupCacheKey, out object? saGroupObj))
            sAreaGroup = (List<StackedAreaSeries>)saGroupObj;
        else
        {
            sAreaGroup = new List<StackedAreaSeries>();
            foreach (var s in chart.Series)
                if (s is StackedAreaSeries sa && (sa.StackGroup ?? "default") == stackGroupName && sa.IsVisible)
                    sAreaGroup.Add(sa);
            chart.RenderCache[sAreaGroupCacheKey] = sAreaGroup;
        }
        int myIdx = sAreaGroup.IndexOf(this);
        // A series that is not in the list, for example one that is not visible, draws nothing.
        if (myIdx < 0) return;

        // ItemsSource is counted only when it is an ICollection; any other source passes 0 and the
        // context decides the effective count. A count that is not positive draws nothing.
        var catCount = context.GetEffectiveCategoryCount(
            ItemsSource is System.Collections.ICollection c ? c.Count : 0);
        if (catCount <= 0) return;

        // When the renderer reports that it has drawn the group for this series, all of the
        // managed drawing below is skipped.
        if (SeriesRenderer.DrawStackedAreaGroup(in context, this, sAreaGroup, myIdx))
            return;

        // The lower sums map each category index to the total of that category across all earlier
        // group members. For example, if series 0 has 3 and series 1 has 2 at category 4, series 2
        // starts its band at 5. Values whose category is not in the map add nothing.
        chart.StackLowerSumsBuffer.Clear();
        var categoryLowerSums = chart.StackLowerSumsBuffer;
        for (int i = 0; i < myIdx; i++)
        {
            foreach (var (catObj, val) in sAreaGroup[i].GetDataPoints())
            {
                int catIndex = CartesianChart.TryGetCategoryIndex(catObj, catMap, out int foundIndex) ? foundIndex : -1;
                if (catIndex < 0) continue;
                if (!categoryLowerSums.ContainsKey(catIndex))
                    categoryLowerSums[catIndex] = 0;
                categoryLowerSums[catIndex] += val;
            }
        }

        // The rolled points are the data this series draws, each with its category, value and
        // source item; with none, nothing is drawn.
        var rolledPoints = chart.GetRolledDataPoints(this);
        if (rolledPoints.Count == 0) return;

        if (SeriesRenderer.DrawStackedAreaDataPoints(in context, this, rolledPoints, categoryLowerSums))
            return;

        chart.PointsBuffer.Clear();
        chart.BottomPointsBuffer.Clear();
        var points = chart.PointsBuffer;
        var bottomPoints = chart.BottomPointsBuffer;
        // Each category gets an equal slot of the plot width; for example, a plot 400 wide with 8
        // categories gives 50 per slot.
        double barW = plotArea.Width / (double)catCount;
        chart.HitDataBuffer.Clear();
        var hitData = chart.HitDataBuffer;

        foreach (var (catObj, val, item) in rolledPoints)
        {
            int catIndex = CartesianChart.TryGetCategoryIndex(catObj, catMap, out int foundIndex) ? foundIndex : -1;
            if (catIndex < 0) continue;
            // Categories outside the visible X range are dropped only when a range is set (maxX >
            // minX); an empty or degenerate range keeps them all.
            if (maxX > minX && (catIndex < minX || catIndex > maxX)) continue;

            // Points sit at slot centres counted from minX. With Left 10, minX 2, catIndex 3 and a
            // slot of 50, x = 10 + 1.5 × 50 = 85.
            double x = plotArea.Left + (catIndex - minX + 0.5) * barW;
            double lower = categoryLowerSums.GetValueOrDefault(catIndex, 0);
            double upper = lower + val;

            // Y grows downward, so normalized positions are subtracted from the plot bottom. yTop
            // uses the stacked total, and yBottom uses the total of the earlier series.
            double yTop = plotArea.Bottom - chart.ValueToNormalizedPosition(upper, axMin, axMax) * plotArea.Height;
            double yBottom = plotArea.Bottom - chart.ValueToNormalizedPosition(lower, axMin, axMax) * plotArea.Height;

            points.Add(new Point(x, yTop));
            bottomPoints.Add(new Point(x, yBottom));
            // hitData stays index-aligned with points and bottomPoints, and the brush, marker,
            // label and hit loops below rely on that.
            hitData.Add(new CartesianDataPointWithItem(catObj, val, item));
        }

        // An area needs at least two columns to enclose any space.
        if (points.Count < 2) return;

        var fillBrush = context.FillBrush;
        var strokeBrush = context.StrokeBrush;

        using (ChartBase.PushAnimatedClip(dc, plotArea, AnimationProgress, chart.IsZoomed, 0))
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                // The closed outline runs from the first bottom point along the top edge from left
                // to right, then back along the bottom edge from right to left.
                ctx.BeginFigure(bottomPoints[0], true);
                foreach (var p in points) ctx.LineTo(p, true);
                for (int i = bottomPoints.Count - 1; i >= 0; i--) ctx.LineTo(bottomPoints[i], true);
                ctx.EndFigure(true);
            }

            var dashStyle = StrokeDashStyle;
            var strokePen = StrokeThickness > 0 ? PenCache.GetPen(strokeBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin) : null;

            // Per-point brushes apply only when PointBrushPath is set and at least one point was
            // kept. In that case the band is drawn piece by piece instead of as the single polygon
            // built above.
            bool hasStackMulti = !string.IsNullOrEmpty(PointBrushPath) && hitData.Count > 0;
            if (hasStackMulti)
            {
                StreamGeometry? fillGeometry = null;
                StreamGeometryContext? fillGeom = null;
                IBrush? currentFillBrush = null;
                StreamGeometry? strokeGeometry = null;
                StreamGeometryContext? strokeGeom = null;
                IBrush? currentStrokeBrush = null;

                // Consecutive pieces with the same brush are batched into one geometry. Flushing
                // closes the open context and draws the batch, and it must run before a new brush
                // starts and once more at the end.
                void FlushFill()
                {
                    fillGeom?.Dispose();
                    fillGeom = null;
                    if (fillGeometry != null && currentFillBrush != null)
                        dc.DrawGeometry(currentFillBrush, null, fillGeometry);
                    fillGeometry = null;
                    currentFillBrush = null;
                }

                void FlushStroke()
                {
                    strokeGeom?.Dispose();
                    strokeGeom = null;
                    if (strokeGeometry != null && currentStrokeBrush != null)
                    {
                        var sp = PenCache.GetPen(currentStrokeBrush, StrokeThickness, dashStyle, StrokeLineCap, StrokeLineJoin);
                        dc.DrawGeometry(null, sp, strokeGeometry);
                    }
                    strokeGeometry = null;
                    currentStrokeBrush = null;
                }

                // Each pass handles the span between points i-1 and i. The fill brushes get
                // FillOpacity, and the stroke brushes are used as resolved.
                for (int i = 1; i < points.Count && i < hitData.Count; i++)
                {
                    var top0Brush = SolidBrushCache.GetBrushWithOpacity(chart.ResolvePointBrush(hitData[i - 1].DataItem, PointBrushPath, fillBrush), FillOpacity);
                    var top1Brush = SolidBrushCache.GetBrushWithOpacity(chart.ResolvePointBrush(hitData[i].DataItem, PointBrushPath, fillBrush), FillOpacity);

                    void AddQuad(IBrush brush, Point topStart, Point topEnd, Point bottomEnd, Point bottomStart)
                    {
                        if (currentFillBrush == null || !CartesianChart.AreBrushesEqual(currentFillBrush, brush))
                        {
                            FlushFill();
                            currentFillBrush = brush;
                            fillGeometry = new StreamGeometry();
                            fillGeom = fillGeometry.Open();
                        }
                        CartesianChart.AppendQuad(fillGeom!, topStart, topEnd, bottomEnd, bottomStart);
                    }

                    // Equal brushes give one quadrilateral. Different brushes split the span at
                    // the midpoints of its top and bottom edges, so each half takes the colour of
                    // its own point.
                    if (CartesianChart.AreBrushesEqual(top0Brush, top1Brush))
                    {
                        AddQuad(top0Brush, points[i - 1], points[i], bottomPoints[i], bottomPoints[i - 1]);
                    }
                    else
                    {
                        var topMid = CartesianChart.Midpoint(points[i - 1], points[i]);
                        var botMid = CartesianChart.Midpoint(bottomPoints[i - 1], bottomPoints[i]);
                        AddQuad(top0Brush, points[i - 1], topMid, botMid, bottomPoints[i - 1]);
                        AddQuad(top1Brush, topMid, points[i], bottomPoints[i], botMid);
                    }

                    var stroke0 = chart.ResolvePointBrush(hitData[i - 1].DataItem, PointBrushPath, strokeBrush);
                    var stroke1 = chart.ResolvePointBrush(hitData[i].DataItem, PointBrushPath, strokeBrush);

                    void AddStroke(IBrush brush, Point start, Point end)
                    {
                        if (currentStrokeBrush == null || !CartesianChart.AreBrushesEqual(currentStrokeBrush, brush))
                        {
                            FlushStroke();
                            currentStrokeBrush = brush;
                            strokeGeometry = new StreamGeometry();
                            strokeGeom = strokeGeometry.Open();
                        }
                        CartesianChart.AppendLine(strokeGeom!, start, end);
                    }

                    // The stroke splits the span the same way, but only the top edge is stroked,
                    // not the bottom or the sides.
                    if (CartesianChart.AreBrushesEqual(stroke0, stroke1))
                    {
                        AddStroke(stroke0, points[i - 1], points[i]);
                    }
                    else
                    {
                        var topMid = CartesianChart.Midpoint(points[i - 1], points[i]);
                        AddStroke(stroke0, points[i - 1], topMid);
                        AddStroke(stroke1, topMid, points[i]);
                    }
                }

                // Draws the last open batches of fill and stroke.
                FlushFill();
                FlushStroke();
            }
            else
            {
                // With a single brush, the whole polygon is filled at FillOpacity and outlined
                // with strokePen. That pen is null, so no outline is drawn, when StrokeThickness
                // is not positive.
                var fillBrush2 = SolidBrushCache.GetBrushWithOpacity(fillBrush, FillOpacity);
                dc.DrawGeometry(fillBrush2, strokePen, geometry);
            }
        }

        if (ShowMarkers)
        {
            // Markers fall back to the series' fill and stroke brushes when MarkerFill or
            // MarkerStroke is unset.
            var markerFill = MarkerFill ?? fillBrush;
            var markerStroke = MarkerStroke ?? strokeBrush;
            var sDashStyle = StrokeDashStyle;
            for (int i = 0; i < points.Count && i < hitData.Count; i++)
                chart.DrawSeriesMarker(dc, points[i], this, markerFill, markerStroke, MarkerSize, hitData[i].DataItem, dashStyle: sDashStyle);
        }

        if (ShowLabels)
        {
            for (int i = 0; i < points.Count && i < hitData.Count; i++)
            {
                var (cat, val, item) = hitData[i];
                // Labels sit halfway between the top and bottom of the band, while the text shows
                // the series' own value rather than the stacked total.
                var lp = new Point(points[i].X, (points[i].Y + bottomPoints[i].Y) / 2);
                chart.DrawAlignedLabel(dc, lp, cat, val, this, HorizontalAlignment.Center, VerticalAlignment.Center);
            }
        }

        if (chart.HasSeriesPointerInteractions(this))
        {
            for (int i = 0; i < points.Count && i < hitData.Count; i++)
            {
                // The hit square is always 30 units wide, centred on the top point, and carries
                // the point's index within hitData.
                double hitSize = Math.Max(30, 10);
                var hitRect = new Rect(points[i].X - hitSize / 2, points[i].Y - hitSize / 2, hitSize, hitSize);
                chart.HitRegions.Add(new DataPointHitRegion(hitRect, this, i, hitData[i].Category, hitData[i].Value, hitData[i].DataItem));
            }
        }
    }
}
