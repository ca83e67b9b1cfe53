/*
 * Draws the cartesian chart's grid, scale-break lines, axis lines, tick marks and axis labels onto
 * an Avalonia DrawingContext. Each routine maps a value to pixels the same way: a normalized 0–1
 * position times the plot area size, measured up from the bottom edge for vertical axes and right
 * from the left edge for horizontal ones. The horizontal axis works in two modes: continuous axes
 * use generated label points, while category axes give each integer index an equal slot, with grid
 * lines on slot boundaries and ticks and labels at slot centers. Axis lines with scale breaks are
 * split into segments, with a marker drawn at each break. Category labels can be wrapped, stacked
 * in rows, rotated or thinned so they fit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Charts;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using SkiaSharp;

namespace Avalonia.Controls.Charts
{
    public partial class CartesianChart : AxisGridPlotAreaChartBase
    {
        /// <summary>
        /// Draws the major and minor grid lines of the vertical axis and the grid lines of the
        /// horizontal axis. Lines of one kind are collected into a single StreamGeometry and drawn
        /// with one pen in one DrawGeometry call, rather than one call per line. Precomputed
        /// verticalLabels and horizontalLabels take precedence over ticks generated from min, max
        /// and interval, so grid lines line up with the labels drawn elsewhere.
        /// </summary>
        private void DrawGridLines(DrawingContext context, Rect plotArea, List<object> items,
            double min, double max, double interval, double horizontalMin = 0, double horizontalMax = 0,
            double horizontalInterval = 1, double? dateTimeMin = null, double? dateTimeMax = null,
            double[]? verticalLabels = null, List<(double position, object label)>? horizontalLabels = null)
        {
            // Category slots span the inclusive index range, hence the +1. For example,
            // horizontalMin 0 and horizontalMax 9 give 10 slots. Math.Max keeps the divisor at 1
            // or more when max is below min.
            var horizontalRange = Math.Max(1, horizontalMax - horizontalMin + 1);

            // The pen is built even when vertical grid lines end up hidden. With no VerticalAxis
            // set, it falls back to the chart's effective grid brush, a 1.0 thickness and no dash
            // style.
            var verticalGridLinePen = PenCache.GetPen(
                VerticalAxis?.GridLineBrush ?? GetEffectiveGridLineBrush(),
                VerticalAxis?.GridLineStrokeThickness ?? 1.0,
                VerticalAxis?.GridLineDashStyle,
                VerticalAxis?.GridLineCap ?? PenLineCap.Flat,
                PenLineJoin.Miter);

            // Vertical axis grid lines
            if (VerticalAxis?.IsVisible ?? true)
            {
                // With no VerticalAxis, vertical grid lines default to shown. The horizontal
                // branch below needs ShowGridLines to be exactly true, so a null HorizontalAxis
                // draws no vertical lines across the plot.
                if (VerticalAxis?.ShowGridLines ?? true)
                {
                    // These values also anchor the minor grid lines below, so the two sets stay
                    // aligned.
                    var displayValues = verticalLabels ?? GetVerticalTicks(min, max, interval);

                    // Create grid line path
                    var path = new StreamGeometry();
                    // Disposing the context at the end of the using block completes the geometry,
                    // and only then can DrawGeometry render it.
                    using (var ctx = path.Open())
                    {
                        foreach (var value in displayValues)
                        {
                            // Normalized position 0 maps to the bottom edge and 1 to the top. For
                            // example, Bottom 400, Height 300 and normalized 0.25 give y = 325.
                            var normalized = ValueToNormalizedPosition(value, min, max);
                            var y = plotArea.Bottom - (normalized * plotArea.Height);

                            // Values outside the visible range map above or below the plot area
                            // and are dropped, so no line is drawn outside it.
                            if (y >= plotArea.Top && y <= plotArea.Bottom)
                            {
                                // Each line is an open, unfilled figure from the left edge to the
                                // right edge. EndFigure(false) leaves it unclosed, so no return
                                // stroke is drawn.
                                ctx.BeginFigure(new Point(plotArea.Left, y), false);
                                ctx.LineTo(new Point(plotArea.Right, y), true);
                                ctx.EndFigure(false);
                            }
                        }
                    }

                    // A null brush means only the stroke is drawn. The geometry has no fill.
                    context.DrawGeometry(null, verticalGridLinePen, path);

                    // Draw minor gridlines for vertical axis
                    if (VerticalAxis?.ShowMinorGridLines == true)
                    {
                        // Minor lines have their own brush, thickness, cap, join and dash
                        // settings. They default to DarkGray and 0.5 thickness.
                        var minorDashStyle = VerticalAxis?.MinorGridLineDashStyle;
                        var minorPen = PenCache.GetPen(
                            VerticalAxis?.MinorGridLineBrush ?? Brushes.DarkGray,
                            VerticalAxis?.MinorGridLineStrokeThickness ?? 0.5,
                            minorDashStyle,
                            VerticalAxis?.MinorGridLineCap ?? PenLineCap.Flat,
                            VerticalAxis?.MinorGridLineJoin ?? PenLineJoin.Miter);

                        // The count is the number of minor lines between each pair of major
                        // values. It defaults to 4.
                        var minorTickCount = VerticalAxis?.MinorTickCount ?? 4;

                        var minorPath = new StreamGeometry();
                        using (var ctx = minorPath.Open())
                        {
                            // Minor lines fill only the gaps between consecutive major values.
                            // With fewer than two major values there are no gaps, so nothing is
                            // drawn, and nothing appears below the first or above the last major
                            // value.
                            for (int i = 0; i < displayValues.Length - 1; i++)
                            {
                                var currentVal = displayValues[i];
                                var nextVal = displayValues[i + 1];
                                // The gap is split into minorTickCount + 1 equal parts. For
                                // example, major values 0 and 10 with a count of 4 give a step of
                                // 2 and minor lines at 2, 4, 6 and 8.
                                var step = (nextVal - currentVal) / (minorTickCount + 1);

                                for (int j = 1; j <= minorTickCount; j++)
                                {
                                    // j starts at 1 and stops at minorTickCount, so neither major
                                    // endpoint is redrawn as a minor line.
                                    var minorVal = currentVal + (j * step);
                                    var normalized = ValueToNormalizedPosition(minorVal, min, max);
                                    var y = plotArea.Bottom - (normalized * plotArea.Height);

                                    if (y >= plotArea.Top && y <= plotArea.Bottom)
                                    {
                                        ctx.BeginFigure(new Point(plotArea.Left, y), false);
                                        ctx.LineTo(new Point(plotArea.Right, y), true);
                                        ctx.EndFigure(false);
                                    }
                                }
                            }
                        }

                        // The minor lines are drawn after the major lines, so they appear on top
                        // of them.
                        context.DrawGeometry(null, minorPen, minorPath);
                    }
                }
            }

            // Horizontal axis grid lines
            if (HorizontalAxis?.IsVisible ?? true)
            {
                // Horizontal grid lines are drawn only when the axis exists, is visible and
                // explicitly enables ShowGridLines.
                if (HorizontalAxis?.ShowGridLines == true)
                {
                    // Continuous axes place lines at label positions. Category axes place lines on
                    // the boundaries between index slots.
                    if (IsHorizontalContinuous())
                    {
                        // The generated label points use CalculateTickCount(plotArea) for density.
                        // The optional date-time bounds are passed through to GenerateLabelPoints.
                        var displayValues = horizontalLabels ?? GenerateLabelPoints(horizontalMin, horizontalMax, horizontalInterval, CalculateTickCount(plotArea), dateTimeMin, dateTimeMax);
                        var horizontalPath = new StreamGeometry();
                        using (var ctx = horizontalPath.Open())
                        {
                            foreach (var label in displayValues)
                            {
                                // Each label's position is mapped across the plot width, left to
                                // right.
                                var pos = HorizontalValueToNormalizedPosition(label.position, horizontalMin, horizontalMax);
                                var x = plotArea.Left + (pos * plotArea.Width);
                                // A 1-pixel tolerance keeps lines at the plot edges that land
                                // slightly outside through rounding.
                                if (x >= plotArea.Left - 1 && x <= plotArea.Right + 1)
                                {
                                    ctx.BeginFigure(new Point(x, plotArea.Top), false);
                                    ctx.LineTo(new Point(x, plotArea.Bottom), true);
                                    ctx.EndFigure(false);
                                }
                            }
                        }

                        // The continuous and category branches build identical pens from the
                        // horizontal axis settings, falling back to the chart grid brush.
                        var dashStyle = HorizontalAxis?.GridLineDashStyle;
                        var pen = PenCache.GetPen(
                            HorizontalAxis?.GridLineBrush ?? GetEffectiveGridLineBrush(),
                            HorizontalAxis?.GridLineStrokeThickness ?? 1.0,
                            dashStyle,
                            HorizontalAxis?.GridLineCap ?? PenLineCap.Flat,
                            HorizontalAxis?.GridLineJoin ?? PenLineJoin.Miter);
                        context.DrawGeometry(null, pen, horizontalPath);
                    }
                    else
                    {
                        // Each category index gets an equal width. For example, a 500-pixel plot
                        // with 10 slots gives 50 pixels per slot.
                        var horizontalGridLineSpacing = plotArea.Width / horizontalRange;
                        // The data point count caps the index loop, so no boundaries are drawn
                        // past the available points.
                        var dataCount = GetPointCount(items, horizontalMax);
                        // The visible window is widened to whole indices: Floor of the start and
                        // Ceiling of the end. Both are then clamped to [0, dataCount].
                        var viewportStart = (int)Math.Floor(horizontalMin);
                        var viewportEnd = (int)Math.Ceiling(horizontalMax);

                        viewportStart = Math.Clamp(viewportStart, 0, dataCount);
                        viewportEnd = Math.Clamp(viewportEnd, 0, dataCount);

                        // The spacing decides how many indices are skipped between drawn lines, so
                        // narrow slots are not crowded.
                        var stepInterval = GetTickCountForSpacing(horizontalGridLineSpacing);
                        // The first line is moved up to the next multiple of the step, so the
                        // lines keep the same indices while panning. For example, start 7 with
                        // step 5 gives 7 + (5 − 2) = 10.
                        if (stepInterval > 1 && viewportStart % stepInterval != 0)
                        {
                            viewportStart += stepInterval - (viewportStart % stepInterval);
                        }

                        var horizontalPath = new StreamGeometry();
                        using (var ctx = horizontalPath.Open())
                        {
                            // The loop includes viewportEnd, because a range of N slots has N + 1
                            // boundaries.
                            for (int i = viewportStart; i <= viewportEnd; i += stepInterval)
                            {
                                // Lines sit on slot boundaries, not centers. For example,
                                // horizontalMin 0 and 50-pixel slots put index 3 at Left + 150.
                                var x = plotArea.Left + ((i - horizontalMin) * horizontalGridLineSpacing);
                                if (x >= plotArea.Left - 1 && x <= plotArea.Right + 1)
                                {
                                    ctx.BeginFigure(new Point(x, plotArea.Top), false);
                                    ctx.LineTo(new Point(x, plotArea.Bottom), true);
                                    ctx.EndFigure(false);
                                }
                            }
                        }

                        var dashStyle = HorizontalAxis?.GridLineDashStyle;
                        var pen = PenCache.GetPen(
                            HorizontalAxis?.GridLineBrush ?? GetEffectiveGridLineBrush(),
                            HorizontalAxis?.GridLineStrokeThickness ?? 1.0,
                            dashStyle,
                            HorizontalAxis?.GridLineCap ?? PenLineCap.Flat,
                            HorizontalAxis?.GridLineJoin ?? PenLineJoin.Miter);
                        context.DrawGeometry(null, pen, horizontalPath);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a thin line across the plot area at the start value of each scale break, on
        /// numerical axes that report effective breaks. The line is horizontal for the vertical
        /// axis and vertical for the horizontal axis. It uses each break's own stroke and
        /// thickness, Gray by default, with the shared DefaultDashStyle.
        /// </summary>
        private void DrawScaleBreaks(DrawingContext context, Rect plotArea,
            double verticalMin, double verticalMax, double horizontalMin, double horizontalMax)
        {
            // Render scale breaks on vertical axis
            if (VerticalAxis is NumericalAxis verticalNumericalAxis && verticalNumericalAxis.HasEffectiveScaleBreaks)
            {
                // The breaks are processed in the order GetSortedScaleBreaks returns them.
                var scaleBreaks = verticalNumericalAxis.GetSortedScaleBreaks();

                foreach (var scaleBreak in scaleBreaks)
                {
                    // Skip scale breaks outside the visible range
                    if (scaleBreak.End <= verticalMin || scaleBreak.Start >= verticalMax)
                        continue;

                    // Only the break's Start is drawn. Its End value does not affect the drawn
                    // line.
                    var normalizedStart = ValueToNormalizedPosition(scaleBreak.Start, verticalMin, verticalMax);
                    var yPos = plotArea.Bottom - (normalizedStart * plotArea.Height);

                    // Even a break that overlaps the visible range can start outside it. In that
                    // case its mapped Start lies beyond the plot edge and is skipped.
                    if (yPos >= plotArea.Top && yPos <= plotArea.Bottom)
                    {
                        // A pen is looked up for each break, because each break can have its own
                        // Stroke and StrokeThickness.
                        var breakPen = PenCache.GetPen(
                            scaleBreak.Stroke ?? Brushes.Gray,
                            scaleBreak.StrokeThickness,
                            DefaultDashStyle,
                            PenLineCap.Flat,
                            PenLineJoin.Miter);

                        // The line spans the full plot width at the break's y position.
                        context.DrawLine(breakPen, new Point(plotArea.Left, yPos), new Point(plotArea.Right, yPos));
                    }
                }
            }

            // Render scale breaks on horizontal axis
            if (HorizontalAxis is NumericalAxis horizontalNumericalAxisForScaleBreaks && horizontalNumericalAxisForScaleBreaks.HasEffectiveScaleBreaks)
            {
                // Same procedure as the vertical axis, but each break maps across the plot width
                // and is drawn top to bottom.
                var scaleBreaks = horizontalNumericalAxisForScaleBreaks.GetSortedScaleBreaks();

                foreach (var scaleBreak in scaleBreaks)
                {
                    // Skip scale breaks outside the visible range
                    if (scaleBreak.End <= horizontalMin || scaleBreak.Start >= horizontalMax)
                        continue;

                    // Positions come from the horizontal mapping, so they follow the same scale as
                    // the horizontal grid lines and labels.
                    var normalizedStart = HorizontalValueToNormalizedPosition(scaleBreak.Start, horizontalMin, horizontalMax);
                    var xPos = plotArea.Left + (normalizedStart * plotArea.Width);

                    // There is no 1-pixel tolerance here, unlike the horizontal grid lines: the x
                    // position must lie strictly within the plot bounds.
                    if (xPos >= plotArea.Left && xPos <= plotArea.Right)
                    {
                        var breakPen = PenCache.GetPen(
                            scaleBreak.Stroke ?? Brushes.Gray,
                            scaleBreak.StrokeThickness,
                            DefaultDashStyle,
                            PenLineCap.Flat,
                            PenLineJoin.Miter);

                        context.DrawLine(breakPen, new Point(xPos, plotArea.Top), new Point(xPos, plotArea.Bottom));
                    }
                }
            }
        }

        /// <summary>
        /// Draws one axis line between start and end. Without a NumericalAxis that has effective
        /// scale breaks, this is a plain line. Otherwise the line is split at each break and a
        /// marker is drawn there: the horizontal case goes to DrawHorizontalTicks, the vertical
        /// case to DrawVerticalTicks.
        /// </summary>
        private void DrawAxisLine(DrawingContext context, Point start, Point end, double min, double max, Pen pen, bool isVertical)
        {
            // isVertical selects the primary VerticalAxis or HorizontalAxis. The secondary axis is
            // handled in DrawAxesAndLabels.
            var numericalAxis = (isVertical ? VerticalAxis : HorizontalAxis) as NumericalAxis;
            if (numericalAxis == null || !numericalAxis.HasEffectiveScaleBreaks)
            {
                context.DrawLine(pen, start, end);
                return;
            }

            // The horizontal split uses HorizontalValueToNormalizedPosition internally, so no
            // mapping delegate is passed.
            if (!isVertical)
            {
                DrawHorizontalTicks(context, start, end, min, max, pen, numericalAxis);
                return;
            }

            // The vertical path takes a mapping delegate, so the secondary axis can reuse it with
            // its own scale.
            DrawVerticalTicks(context, start, end, min, max, pen, numericalAxis,
                value => ValueToNormalizedPosition(value, min, max));
        }

        /// <summary>
        /// Draws a vertical axis line from bottom to top, broken at each effective scale break. The
        /// line runs in segments up to each break's start, a slash marker is drawn at the break,
        /// and the final segment reaches the top endpoint. valueToPosition supplies the 0–1 mapping
        /// for the axis in use.
        /// </summary>
        private void DrawVerticalTicks(DrawingContext context, Point start, Point end,
            double min, double max, Pen pen, NumericalAxis axis, Func<double, double> valueToPosition)
        {
            // Length and base come from the endpoints, not from the plot area. A line shortened at
            // the bottom therefore maps over its own span.
            var length = Math.Abs(end.Y - start.Y);
            // Screen Y grows downward, so the larger Y is the bottom. The walk moves upward from
            // there, whichever endpoint was passed first.
            var baseY = Math.Max(start.Y, end.Y);
            var baseX = start.X;

            // Only the breaks GetEffectiveScaleBreaks returns for the [min, max] range are drawn.
            var scaleBreaks = axis.GetEffectiveScaleBreaks(min, max);
            var currentY = baseY;

            foreach (var scaleBreak in scaleBreaks)
            {
                // For example, a 200-pixel line with base Y 300 and a break normalized at 0.5 puts
                // the break mark at y = 200.
                var normalizedStart = valueToPosition(scaleBreak.Start);
                var yPos = baseY - (normalizedStart * length);

                // Draw line segment from current position to break
                if (currentY > yPos)
                {
                    // A segment is drawn only while the break lies above the current position. A
                    // break at or below the current position gets its marker without a segment.
                    context.DrawLine(pen, new Point(baseX, currentY), new Point(baseX, yPos));
                }

                // Draw break mark
                DrawSlashMarker(context, new Point(baseX, yPos), pen);
                // The next segment starts at the break, so the line continues past the marker.
                currentY = yPos;
            }

            // Draw remaining line to end
            var endY = Math.Min(start.Y, end.Y);
            // The last segment runs from the last break up to the top endpoint. With no breaks,
            // this draws the whole line.
            if (currentY > endY)
            {
                context.DrawLine(pen, new Point(baseX, currentY), new Point(baseX, endY));
            }
        }

        /// <summary>
        /// Draws two parallel 8×8 diagonals rising left to right, centered on the break point, with
        /// the second shifted 3 pixels down. For example, a point (50, 200) gives (46, 204)–(54,
        /// 196) and (46, 207)–(54, 199).
        /// </summary>
        private void DrawSlashMarker(DrawingContext context, Point breakPoint, Pen pen)
        {
            // Draw a // mark
            var markLength = 4.0;

            // First stroke: from the lower left corner to the upper right corner around the break
            // point.
            context.DrawLine(pen,
                new Point(breakPoint.X - markLength, breakPoint.Y + markLength),
                new Point(breakPoint.X + markLength, breakPoint.Y - markLength));

            // The +3 on both Y values keeps the second stroke parallel to the first and 3 pixels
            // lower.
            context.DrawLine(pen,
                new Point(breakPoint.X - markLength, breakPoint.Y + markLength + 3),
                new Point(breakPoint.X + markLength, breakPoint.Y - markLength + 3));
        }

        /// <summary>
        /// Draws two parallel diagonals falling left to right for a horizontal axis break, with the
        /// second shifted 3 pixels right. For example, a point (100, 50) gives (96, 46)–(104, 54)
        /// and (99, 46)–(107, 54).
        /// </summary>
        private void DrawBackslashMarker(DrawingContext context, Point breakPoint, Pen pen)
        {
            // Draw a // mark rotated 90 degrees for horizontal axis
            var markLength = 4.0;

            // First stroke: from the upper left corner to the lower right corner around the break
            // point.
            context.DrawLine(pen,
                new Point(breakPoint.X - markLength, breakPoint.Y - markLength),
                new Point(breakPoint.X + markLength, breakPoint.Y + markLength));

            // The +3 on both X values keeps the second stroke parallel and 3 pixels to the right.
            context.DrawLine(pen,
                new Point(breakPoint.X - markLength + 3, breakPoint.Y - markLength),
                new Point(breakPoint.X + markLength + 3, breakPoint.Y + markLength));
        }

        /// <summary>
        /// Draws a horizontal axis line from left to right, broken at each effective scale break,
        /// mirroring DrawVerticalTicks. Segments run up to each break's mapped start, a backslash
        /// marker is drawn there, and the line continues to the right endpoint.
        /// </summary>
        private void DrawHorizontalTicks(DrawingContext context, Point start, Point end,
            double min, double max, Pen pen, NumericalAxis axis)
        {
            // The span comes from the passed endpoints, and the smaller X is treated as the left
            // end, whatever the endpoint order.
            var length = Math.Abs(end.X - start.X);
            // The walk starts at the leftmost X and moves right, so currentX only grows.
            var baseX = Math.Min(start.X, end.X);
            var baseY = start.Y;

            var scaleBreaks = axis.GetEffectiveScaleBreaks(min, max);
            var currentX = baseX;

            foreach (var scaleBreak in scaleBreaks)
            {
                // For example, a 400-pixel line starting at x 50 with a break normalized at 0.25
                // places the marker at x 150.
                var normalizedStart = HorizontalValueToNormalizedPosition(scaleBreak.Start, min, max);
                var xPos = baseX + (normalizedStart * length);

                // Draw line segment from current position to break
                if (xPos > currentX)
                {
                    // A segment is drawn only when the break lies right of the current position,
                    // which keeps backward segments out.
                    context.DrawLine(pen, new Point(currentX, baseY), new Point(xPos, baseY));
                }

                // Draw break mark
                DrawBackslashMarker(context, new Point(xPos, baseY), pen);
                currentX = xPos;
            }

            // Draw remaining line to end
            var endX = Math.Max(start.X, end.X);
            // The remainder runs from the last break to the right endpoint. With no breaks, this
            // draws the whole line.
            if (currentX < endX)
            {
                context.DrawLine(pen, new Point(currentX, baseY), new Point(endX, baseY));
            }
        }

        /// <summary>
        /// Draws the primary vertical axis line, ticks and labels, then the optional secondary
        /// vertical axis on the right, then the horizontal axis ticks and labels. Visibility,
        /// brushes, thicknesses and fonts come from each axis, with chart-level fallbacks when an
        /// axis is null. Continuous horizontal labels are drawn by DrawHorizontalLabels. Category
        /// labels are laid out here, which includes automatic fit selection, row stacking, rotation
        /// and overlap filtering.
        /// </summary>
        private void DrawAxesAndLabels(DrawingContext context, Rect plotArea, List<object> items,
            double verticalMin, double verticalMax, double verticalInterval, double horizontalMin, double horizontalMax,
            double horizontalInterval, double? dateTimeMin = null, double? dateTimeMax = null,
            double secondaryMin = 0, double secondaryMax = 100, double secondaryInterval = 10,
            double[]? verticalLabels = null, double[]? secondaryLabels = null,
            List<(double position, object label)>? horizontalLabels = null)
        {
            // Draw axis lines
            var axisBrush = GetEffectiveAxisBrush();

            // Configure visibility from axis properties, prioritizing per-axis axis lines

            var isHorizontalAxisVisible = (HorizontalAxis?.IsVisible ?? true) && (HorizontalAxis?.ShowAxisLine ?? true);
            // An axis line needs both IsVisible and ShowAxisLine. Both default to true when the
            // axis is null.
            var isVerticalAxisVisible = (VerticalAxis?.IsVisible ?? true) && (VerticalAxis?.ShowAxisLine ?? true);

            // Get axis-specific stroke thickness
            var horizontalStrokeThickness = HorizontalAxis?.AxisLineStrokeThickness ?? 1.0;
            // The horizontal thickness is also needed for the vertical line, to shorten it where
            // the two lines meet.
            var verticalStrokeThickness = VerticalAxis?.AxisLineStrokeThickness ?? 1.0;


            // Only draw axis lines if they are visible - Render vertical axis line
            if (isVerticalAxisVisible)
            {
                var verticalPen = PenCache.GetPen(
                    VerticalAxis?.AxisLineStroke ?? axisBrush,
                    verticalStrokeThickness,
                    VerticalAxis?.AxisLineDashStyle,
                    PenLineCap.Flat,
                    PenLineJoin.Miter);
                // The X position of the line goes through RoundValue with the line's thickness,
                // and is not used as the raw plotArea.Left.
                var verticalLineX = RoundValue(plotArea.Left, verticalStrokeThickness);
                // When the horizontal axis line is shown, the vertical line ends
                // Math.Floor(horizontalThickness / 2) above the bottom edge, so it stops within
                // that line's stroke. For example, thickness 3 lifts it by 1 pixel.
                var verticalLineBottom = isHorizontalAxisVisible
                    ? plotArea.Bottom - Math.Floor(horizontalStrokeThickness / 2)
                    : plotArea.Bottom;
                // The vertical line runs from the top edge down to the computed bottom.
                // DrawAxisLine decides whether it is split at scale breaks.
                DrawAxisLine(context, new Point(verticalLineX, plotArea.Top),
                    new Point(verticalLineX, verticalLineBottom),
                    verticalMin, verticalMax, verticalPen, true);
            }

            // Only draw axis line if it's visible - Draw horizontal axis line
            if (isHorizontalAxisVisible)
            {
                var horizontalPen = PenCache.GetPen(
                    HorizontalAxis?.AxisLineStroke ?? axisBrush,
                    horizontalStrokeThickness,
                    HorizontalAxis?.AxisLineDashStyle,
                    PenLineCap.Flat,
                    PenLineJoin.Miter);
                // The horizontal line's Y position goes through RoundValue with its own thickness,
                // and spans the full plot width.
                var horizontalLineY = RoundValue(plotArea.Bottom, horizontalStrokeThickness);
                DrawAxisLine(context, new Point(plotArea.Left, horizontalLineY),
                    new Point(plotArea.Right, horizontalLineY),
                    horizontalMin, horizontalMax, horizontalPen, false);
            }

            // Draw tick lines and labels
            var labelBrush = VerticalAxis?.LabelForeground ?? GetEffectiveLabelForeground();
            // The vertical labels default to font size 12, and their typeface comes from
            // GetAxisLabelTypeface.
            var fontSize = VerticalAxis?.LabelFontSize ?? 12;
            // The secondary axis labels below also use this typeface.
            var typeface = GetAxisLabelTypeface(VerticalAxis);

            // Labels and ticks depend only on IsVisible here. ShowAxisLine does not affect them.
            if (VerticalAxis?.IsVisible ?? true)
            {
                // Ticks: prefer generated labels for dates/categories so ticks match labels
                var displayValues = verticalLabels ?? GetVerticalTicks(verticalMin, verticalMax, verticalInterval);

                // Ticks are drawn only when ShowTickLines is explicitly true. A null axis draws
                // none.
                var showTicks = VerticalAxis?.ShowTickLines == true;
                Pen? tickPen = null;
                double tickLength = 0;
                if (showTicks)
                {
                    tickLength = VerticalAxis?.TickLineLength ?? 5.0;
                    tickPen = PenCache.GetPen(
                        VerticalAxis?.TickLineStroke ?? axisBrush,
                        VerticalAxis?.TickLineStrokeThickness ?? 1.0,
                        null,
                        PenLineCap.Flat,
                        PenLineJoin.Miter);
                }

                // Each value gets one optional tick and one optional label at the same y, using
                // the same mapping as the grid lines.
                foreach (var value in displayValues)
                {
                    var normalized = ValueToNormalizedPosition(value, verticalMin, verticalMax);
                    // For example, Bottom 400, Height 300 and normalized 0.5 place the tick and
                    // label at y = 250.
                    var y = plotArea.Bottom - (normalized * plotArea.Height);

                    // Draw tick line if enabled
                    if (showTicks && tickPen != null)
                    {
                        // Ticks stick out to the left of the plot area by tickLength, ending at
                        // the left edge.
                        context.DrawLine(tickPen,
                            new Point(plotArea.Left - tickLength, y),
                            new Point(plotArea.Left, y));
                    }

                    // Draw label if enabled
                    if (VerticalAxis?.ShowLabels ?? true)
                    {
                        // FormatLabel is used first. A null VerticalAxis gives an empty string.
                        var text = VerticalAxis?.FormatLabel(value) ?? string.Empty;
                        // A numerical axis without a LabelFormat falls back to FormatAxisValue,
                        // which also receives the interval.
                        if (string.IsNullOrEmpty(VerticalAxis?.LabelFormat) &&
                            (VerticalAxis as NumericalAxis) != null)
                        {
                            text = FormatAxisValue(value, verticalInterval);
                        }
                        // The gap between label and axis is tickLength + 3 when ticks are shown,
                        // and 5 otherwise.
                        var labelOffset = showTicks ? tickLength + 3 : 5;
                        // The formatted text is measured before drawing, because its width and
                        // height set the label's position.
                        var formattedText = FormattedTextCache.GetFormattedText(text, fontSize, labelBrush, typeface);

                        // Labels are right-aligned against the left edge minus the offset, and
                        // vertically centered on the value's y.
                        context.DrawText(formattedText,
                            new Point(plotArea.Left - formattedText.Width - labelOffset,
                                y - formattedText.Height / 2));
                    }
                }
            }

            // The secondary axis is drawn only when the axis exists and IsVisible is true. Unlike
            // the primary axis, there is no default when it is null.
            if (SecondaryVerticalAxis is { IsVisible: true })
            {
                // Its label brush falls back to the chart-level label foreground when
                // LabelForeground is null.
                var secondaryLabelBrush = SecondaryVerticalAxis.LabelForeground ?? GetEffectiveLabelForeground();
                var secondaryFontSize = SecondaryVerticalAxis.LabelFontSize;

                // The secondary line sits on the plot's right edge and is shortened at the bottom
                // the same way as the primary vertical line.
                if (SecondaryVerticalAxis.ShowAxisLine)
                {
                    var secondaryThickness = SecondaryVerticalAxis.AxisLineStrokeThickness;
                    var secondaryPen = PenCache.GetPen(
                        SecondaryVerticalAxis.AxisLineStroke ?? axisBrush,
                        secondaryThickness,
                        SecondaryVerticalAxis.AxisLineDashStyle,
                        PenLineCap.Flat,
                        PenLineJoin.Miter);
                    // The secondary line's X position goes through RoundValue with its own
                    // thickness.
                    var secondaryLineX = RoundValue(plotArea.Right, secondaryThickness);
                    // The bottom is lifted by Math.Floor(horizontalThickness / 2) only when the
                    // horizontal axis line is drawn, as for the primary line.
                    var secondaryAxisLineBottom = isHorizontalAxisVisible
                        ? plotArea.Bottom - Math.Floor(horizontalStrokeThickness / 2)
                        : plotArea.Bottom;

                    // Broken lines use DrawVerticalTicks with ValueToAxisPosition, so break
                    // positions follow the secondary axis scale rather than the primary one.
                    if (SecondaryVerticalAxis is NumericalAxis secondaryNumericalAxis && secondaryNumericalAxis.HasEffectiveScaleBreaks)
                    {
                        DrawVerticalTicks(context, new Point(secondaryLineX, plotArea.Top),
                            new Point(secondaryLineX, secondaryAxisLineBottom),
                            secondaryMin, secondaryMax, secondaryPen, secondaryNumericalAxis,
                            value => ValueToAxisPosition(SecondaryVerticalAxis, value, secondaryMin, secondaryMax));
                    }
                    else
                    {
                        // Without effective scale breaks, the secondary line is drawn as one
                        // unbroken segment.
                        context.DrawLine(secondaryPen,
                            new Point(secondaryLineX, plotArea.Top),
                            new Point(secondaryLineX, secondaryAxisLineBottom));
                    }
                }

                // Secondary labels have no tick lines and do not depend on ShowAxisLine.
                if (SecondaryVerticalAxis.ShowLabels)
                {
                    // Precomputed secondaryLabels take precedence over ticks generated from the
                    // secondary range and interval.
                    var labelValues = secondaryLabels ?? GenerateTicks(SecondaryVerticalAxis, secondaryMin,
                        secondaryMax, secondaryInterval);

                    foreach (var value in labelValues)
                    {
                        // Positions map through the secondary axis's own scale, so the same y on
                        // both axes can stand for different values.
                        var normalized = ValueToAxisPosition(SecondaryVerticalAxis, value, secondaryMin,
                            secondaryMax);
                        var y = plotArea.Bottom - (normalized * plotArea.Height);

                        // The text is formatted the same way as on the primary axis: FormatLabel,
                        // or FormatAxisValue for a numerical axis without a LabelFormat.
                        var text = SecondaryVerticalAxis.FormatLabel(value);
                        if (string.IsNullOrEmpty(SecondaryVerticalAxis.LabelFormat) &&
                            SecondaryVerticalAxis is NumericalAxis)
                        {
                            text = FormatAxisValue(value, secondaryInterval);
                        }

                        // The font size comes from the secondary axis, but the typeface is the one
                        // from the primary vertical axis.
                        var formattedText = FormattedTextCache.GetFormattedText(text, secondaryFontSize, secondaryLabelBrush, typeface);
                        // Labels start 5 pixels right of the plot area and are vertically centered
                        // on y.
                        context.DrawText(formattedText,
                            new Point(plotArea.Right + 5, y - formattedText.Height / 2));
                    }
                }
            }

            // Draw tick lines for horizontal axis
            if (HorizontalAxis?.ShowTickLines == true)
            {
                // Horizontal ticks need both ShowTickLines set to true and a visible axis.
                if (HorizontalAxis?.IsVisible ?? true)
                {
                    var tickLength = HorizontalAxis?.TickLineLength ?? 5.0;
                    var tickPen = PenCache.GetPen(
                        HorizontalAxis?.TickLineStroke ?? axisBrush,
                        HorizontalAxis?.TickLineStrokeThickness ?? 1.0,
                        null,
                        PenLineCap.Flat,
                        PenLineJoin.Miter);

                    if (IsHorizontalContinuous())
                    {
                        // Continuous tick positions use the same source as the continuous grid
                        // lines, so ticks and grid lines match.
                        var positions = horizontalLabels ?? GenerateLabelPoints(horizontalMin, horizontalMax, horizontalInterval, CalculateTickCount(plotArea), dateTimeMin, dateTimeMax);
                        foreach (var label in positions)
                        {
                            var pos = HorizontalValueToNormalizedPosition(label.position, horizontalMin, horizontalMax);
                            var x = plotArea.Left + (pos * plotArea.Width);
                            if (x >= plotArea.Left - 1 && x <= plotArea.Right + 1)
                            {
                                // Ticks hang below the plot area from its bottom edge, tickLength
                                // pixels long.
                                context.DrawLine(tickPen,
                                    new Point(x, plotArea.Bottom),
                                    new Point(x, plotArea.Bottom + tickLength));
                            }
                        }
                    }
                    else
                    {
                        // Slot width follows the same formula as the category grid lines. For
                        // example, min 0, max 9 and width 500 give 50 pixels per slot.
                        var range = Math.Max(1, horizontalMax - horizontalMin + 1);
                        var gridlineSpacing = plotArea.Width / range;

                        // Determine data count for viewport
                        var dataCount = GetPointCount(items, horizontalMax);

                        // Apply viewport trimming
                        var viewportStart = (int)Math.Floor(horizontalMin);
                        // The visible index window and its clamping to [0, dataCount] match the
                        // grid line loop.
                        var viewportEnd = (int)Math.Ceiling(horizontalMax);
                        // Clamping keeps negative indices and indices past the data out of the
                        // loop.
                        viewportStart = Math.Clamp(viewportStart, 0, dataCount);
                        viewportEnd = Math.Clamp(viewportEnd, 0, dataCount);

                        // Ticks are aligned to multiples of the step, the same way as grid lines,
                        // so both skip the same indices.
                        var stepInterval = GetTickCountForSpacing(gridlineSpacing);
                        if (stepInterval > 1 && viewportStart % stepInterval != 0)
                        {
                            viewportStart += stepInterval - (viewportStart % stepInterval);
                        }

                        for (int i = viewportStart; i <= viewportEnd; i += stepInterval)
                        {
                            // The +0.5 puts ticks at slot centers, half a slot right of the grid
                            // boundaries. For example, index 3 with 50-pixel slots gives Left +
                            // 175.
                            var x = plotArea.Left + ((i - horizontalMin + 0.5) * gridlineSpacing);
                            if (x >= plotArea.Left - 1 && x <= plotArea.Right + 1)
                            {
                                // Draw tick line below the axis
                                context.DrawLine(tickPen,
                                    new Point(x, plotArea.Bottom),
                                    new Point(x, plotArea.Bottom + tickLength));
                            }
                        }
                    }
                }
            }

            // Draw labels and borders for horizontal axis
            if (HorizontalAxis?.ShowLabels ?? true)
            {
                // Labels are drawn only when both ShowLabels and IsVisible hold. Both default to
                // true when the axis is null.
                if (HorizontalAxis?.IsVisible ?? true)
                {
                    // Continuous axes go to DrawHorizontalLabels with the same range, interval,
                    // date bounds and precomputed labels.
                    if (IsHorizontalContinuous())
                    {
                        DrawHorizontalLabels(context, plotArea, horizontalMin, horizontalMax, horizontalInterval,
                            dateTimeMin, dateTimeMax, horizontalLabels);
                    }
                    else
                    {
                        // The clip is the control's full bounds, not the plot area, so labels can
                        // extend below the plot. The using var releases it when this branch ends.
                        using var clipState = context.PushClip(new Rect(0, 0, Bounds.Width, Bounds.Height));

                        // Trim to viewport with half-point overlap like other series
                        var requiredRandomChars = Math.Max(1, horizontalMax - horizontalMin + 1);

                        // maxGapX is the width of one category slot, the room each label gets when
                        // none are skipped.
                        var maxGapX = plotArea.Width / requiredRandomChars;
                        // LabelFitMode sets how crowded labels are handled. It defaults to None.
                        var labelFitMode = HorizontalAxis?.LabelFitMode ?? LabelFitMode.None;
                        var labelRotation = HorizontalAxis?.GetRotationAngle() ?? 0.0;

                        // Get the maximum number of data points based on the axis definition
                        var dataCount = GetPointCount(items, horizontalMax);

                        // Use font properties from the axis object itself
                        var horizontalLabelBrush = HorizontalAxis?.LabelForeground ?? GetEffectiveLabelForeground();
                        var horizontalFontSize = HorizontalAxis?.LabelFontSize ?? 12;
                        var horizontalTypeface = GetAxisTypeface(HorizontalAxis);

                        // Auto-scale determination
                        if (labelFitMode == LabelFitMode.Auto)
                        {
                            // Auto mode measures one sample label: the first item formatted by the
                            // axis, falling back to its ToString or "Sample". With no items, the
                            // formatted range start is used.
                            string sampleLabel = items.Count > 0
                                ? HorizontalAxis?.FormatLabel(items[0]) ?? items[0]?.ToString() ?? "Sample"
                                : FormatLabelText(ConvertToAxisValue(horizontalMin), horizontalInterval);

                            var sampleText = FormattedTextCache.GetFormattedText(sampleLabel, horizontalFontSize, horizontalLabelBrush, horizontalTypeface);

                            // If the sample fits with 10 pixels to spare, all labels are shown.
                            // For example, a 60-pixel slot fits a 45-pixel sample.
                            if (maxGapX >= sampleText.Width + 10)
                            {
                                labelFitMode = LabelFitMode.None; // Default, will show all
                            }
                            else if (maxGapX >= 80 && sampleLabel.Contains(' '))
                            {
                                // Wrapping is chosen only when slots are at least 80 pixels wide
                                // and the sample contains a space.
                                labelFitMode = LabelFitMode.Wrap;
                            }
                            else if (dataCount <= 20)
                            {
                                // Otherwise the data count decides: up to 20 points are stacked in
                                // rows, up to 50 are rotated 45°, and more are thinned with Hide.
                                labelFitMode = LabelFitMode.MultipleRows;
                            }
                            else if (dataCount <= 50)
                            {
                                labelFitMode = LabelFitMode.Rotate45;
                            }
                            else
                            {
                                labelFitMode = LabelFitMode.Hide;
                            }
                        }

                        // Handle rotation angle
                        labelRotation = labelFitMode switch
                        {
                            LabelFitMode.Rotate45 => 45,
                            LabelFitMode.Rotate90 => 90,
                            LabelFitMode.CustomRotation => HorizontalAxis?.LabelRotation ?? 0,
                            _ => 0
                        };

                        // Calculate minimum spacing for non-rotated labels
                        double minLabelSpacing = 40;

                        // Initial step interval
                        int stepInterval = 1;

                        // Calculate optimal step interval if labels are too close
                        if (labelFitMode == LabelFitMode.Hide || labelFitMode == LabelFitMode.None)
                        {
                            if (maxGapX < minLabelSpacing)
                            {
                                // The step skips labels until there is about 40 pixels between
                                // them. For example, 15-pixel slots give Math.Ceiling(40 / 15) =
                                // 3, so every third label is shown.
                                stepInterval = (int)Math.Ceiling(minLabelSpacing / maxGapX);
                            }
                        }

                        // Calculate all label positions first to check collision
                        var labelPositions = new List<double>();
                        // Stores the horizontal spans already placed in each row, for
                        // PlaceLabelInRow.
                        var multiRowHeights = new List<List<(double, double)>>();

                        // The first index is the floor of the visible start, but not below 0.
                        var minLength = (int)Math.Max(0, Math.Floor(horizontalMin));
                        // The upper bound is exclusive, and is capped at the data count and at
                        // Math.Ceiling(horizontalMax) + 1.
                        var maxLength = (int)Math.Min(dataCount, Math.Ceiling(horizontalMax) + 1);
                        if (stepInterval > 1 && minLength % stepInterval != 0)
                        {
                            minLength += stepInterval - (minLength % stepInterval);
                        }

                        var labelsToDraw = new List<(int index, FormattedText text, double xPosition, int labelRow)>();
                        // Labels are measured and collected before drawing. The Hide filter and
                        // the row heights need all the labels before anything is rendered.
                        for (int i = minLength; i < maxLength; i += stepInterval)
                        {
                            // Skip points whose center lies outside the visible range
                            var center = i + 0.5;
                            // A label is kept when its slot center i + 0.5 lies in [horizontalMin,
                            // horizontalMax + 1]. For example, horizontalMin 2.7 drops index 2,
                            // whose center is 2.5.
                            if (center < horizontalMin || center > horizontalMax + 1)
                            {
                                continue;
                            }

                            // The x position is the center of the slot for index i, measured from
                            // the scrolled range start.
                            var xPosition = plotArea.Left + ((i - horizontalMin + 0.5) * maxGapX);

                            // Get the actual label text using HorizontalAxis.FormatLabel
                            string labelText;
                            // Indices that have an item use that item's text. Other indices are
                            // formatted as the bare index.
                            if (i >= 0 && i < items.Count)
                            {
                                var item = items[i];
                                // Use the axis to format the label
                                labelText = HorizontalAxis?.FormatLabel(item) ?? item?.ToString() ??
                                    string.Empty;
                            }
                            else
                            {
                                // Fallback to a simple number format if no data at this position
                                labelText = HorizontalAxis?.FormatLabel(i) ?? i.ToString();
                            }

                            // Handle label wrapping immediately if Wrap mode is enabled
                            if (labelFitMode == LabelFitMode.Wrap && labelText.Length > 10)
                            {
                                // Only labels longer than 10 characters are wrapped, to the slot
                                // width minus 4 pixels.
                                labelText = WrapLabelText(labelText, maxGapX - 4, horizontalTypeface, horizontalFontSize, horizontalLabelBrush);
                            }

                            // The label is measured again after any wrapping, so the width and
                            // height used below match the text that is drawn.
                            var labelFormattedText = FormattedTextCache.GetFormattedText(labelText, horizontalFontSize, horizontalLabelBrush, horizontalTypeface);

                            int labelRow = 0;
                            // In MultipleRows mode, each label is truncated if needed, assigned a
                            // row, and its height recorded for that row.
                            if (labelFitMode == LabelFitMode.MultipleRows)
                            {
                                // Truncate if too wide
                                if (labelFormattedText.Width > maxGapX * 2.5)
                                {
                                    labelText = TruncateLabel(labelText, maxGapX * 2, horizontalTypeface, horizontalFontSize,
                                        horizontalLabelBrush);
                                    labelFormattedText =
                                        FormattedTextCache.GetFormattedText(labelText, horizontalFontSize, horizontalLabelBrush, horizontalTypeface);
                                }

                                // Assign row
                                labelRow = PlaceLabelInRow(xPosition, labelFormattedText.Width, multiRowHeights);
                                // The list grows so the assigned row has an entry, padding new
                                // rows with height 0.
                                while (labelPositions.Count <= labelRow)
                                {
                                    labelPositions.Add(0);
                                }

                                // Each row's height is its tallest label, and that height sets the
                                // offset of the rows below it.
                                labelPositions[labelRow] =
                                    Math.Max(labelPositions[labelRow], labelFormattedText.Height);
                            }

                            // Every label passing the center check is kept for now. The Hide
                            // filter may drop some of them later.
                            labelsToDraw.Add((i, labelFormattedText, xPosition, labelRow));

                            // Check if this label would collide with the next one
                            if (i == minLength && labelFormattedText.Width > minLabelSpacing &&
                                labelFitMode == LabelFitMode.Hide)
                            {
                                // This first label is too wide, recalculate with larger spacing
                                minLabelSpacing = labelFormattedText.Width + 10;

                                // Recalculate step interval
                                if (maxGapX < minLabelSpacing)
                                {
                                    // In Hide mode, a first label wider than 40 pixels widens the
                                    // spacing to its width + 10. For example, a 70-pixel label
                                    // with 20-pixel slots gives Math.Ceiling(80 / 20) = 4.
                                    int newStepInterval = (int)Math.Ceiling(minLabelSpacing / maxGapX);
                                    if (newStepInterval > stepInterval)
                                    {
                                        stepInterval = newStepInterval;
                                        // Setting i back by one step means the loop's increment
                                        // returns it to minLength, so the walk restarts with the
                                        // wider step.
                                        i = minLength - stepInterval; // Restart loop with new step
                                    }
                                }
                            }
                        }

                        // If step mode and collision detected, filter labels
                        if (labelFitMode == LabelFitMode.Hide)
                        {
                            // The overlap filter keeps labels in order, dropping any whose left
                            // edge starts before the previous kept label's end plus padding.
                            var filteredLabels =
                                new List<(int index, FormattedText text, double xPosition, int labelRow)>();
                            // The starting value accepts the first label, whatever its position.
                            double lastLabelEnd = double.MinValue;

                            foreach (var (index, text, xPosition, labelRow) in labelsToDraw)
                            {
                                // Check if this label would overlap with the previous one
                                var startX = xPosition - (text.Width / 2);
                                var endX = xPosition + (text.Width / 2);

                                // For example, a kept label at x 100 with width 30 ends at 115,
                                // giving a limit of 120. The next label at 110 with width 30
                                // starts at 95 and is dropped.
                                if (startX >= lastLabelEnd)
                                {
                                    filteredLabels.Add((index, text, xPosition, labelRow));
                                    // The 5-pixel padding is added after the kept label's right
                                    // edge.
                                    lastLabelEnd = endX + 5; // Add 5px padding
                                }
                            }

                            labelsToDraw = filteredLabels;
                        }

                        // Only render labels that don't collide
                        foreach (var (_, labelFormattedText, xPosition, labelRow) in labelsToDraw)
                        {
                            // Labels start 5 pixels below the plot area's bottom edge.
                            var labelY = plotArea.Bottom + 5;

                            // Calculate Y position based on label mode
                            if (labelFitMode == LabelFitMode.MultipleRows && labelRow > 0)
                            {
                                // A row's offset is the sum of the heights of the rows above it,
                                // plus 2 pixels for each. For example, rows of height 16 and 14
                                // put row 2 at Bottom + 5 + 18 + 16 = Bottom + 39.
                                for (int j = 0; j < labelRow; j++)
                                {
                                    labelY += labelPositions[j] + 2;
                                }
                            }

                            // Draw the label with optional rotation
                            if (labelRotation != 0)
                            {
                                // Rotation pivots on the slot center at the label's top, which is
                                // why the translations surround the rotation.
                                var centerX = xPosition;
                                var centerY = labelY;

                                // Apply rotation
                                using (context.PushTransform(
                                           Matrix.CreateTranslation(-centerX, -centerY) *
                                           Matrix.CreateRotation(labelRotation * Math.PI / 180) *
                                           Matrix.CreateTranslation(centerX, centerY)))
                                {
                                    // Adjust position for rotation
                                    var labelPoint = new Point(centerX - labelFormattedText.Width / 2, centerY);
                                    // A positive angle starts the text at the pivot, so it slopes
                                    // away from the slot center.
                                    if (labelRotation > 0)
                                    {
                                        // For example, at 45° the text's top-left corner sits on
                                        // the pivot and the text slants down to the right.
                                        labelPoint = new Point(centerX, centerY);
                                    }
                                    else if (labelRotation < 0)
                                    {
                                        // A negative angle ends the text at the pivot, keeping the
                                        // rotated label anchored at the slot center.
                                        labelPoint = new Point(centerX - labelFormattedText.Width, centerY);
                                    }

                                    context.DrawText(labelFormattedText, labelPoint);
                                }
                            }
                            else
                            {
                                // Unrotated labels are centered horizontally on their slot.
                                context.DrawText(labelFormattedText,
                                    new Point(xPosition - labelFormattedText.Width / 2, labelY));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a label to fit within the specified width by adding line breaks at spaces
        /// </summary>
        private static string WrapLabelText(string text, double maxWidth, Typeface typeface, double fontSize,
            IBrush foreground, int maxLines = 2)
        {
            // Split by spaces
            var words = text.Split(new[] { ' ' });

            // Text with no space comes back unchanged, even when it is wider than maxWidth.
            if (words.Length <= 1)
            {
                // No spaces to wrap at, return as is
                return text;
            }

            // result holds the finished lines joined with newlines, and currentLine holds the line
            // still being filled.
            var result = new System.Text.StringBuilder();
            var currentLine = new System.Text.StringBuilder();
            var lineCount = 0;

            foreach (var word in words)
            {
                // Test if adding this word to the current line exceeds max width
                var testText = currentLine.Length == 0 ? word : $"{currentLine} {word}";
                // Each candidate line is measured in the target font, so width is judged in pixels
                // rather than characters.
                var testLabel = FormattedTextCache.GetFormattedText(testText, fontSize, foreground, typeface);

                // A word that fits is appended to the current line. A single word wider than
                // maxWidth still starts a line of its own.
                if (testLabel.Width <= maxWidth)
                {
                    // Add to current line
                    if (currentLine.Length > 0)
                    {
                        currentLine.Append(' ');
                    }

                    currentLine.Append(word);
                }
                else
                {
                    // Current line would be too wide, add line break
                    if (currentLine.Length > 0)
                    {
                        // A newline goes only between lines, so the result never starts with a
                        // blank line.
                        if (result.Length > 0)
                        {
                            result.Append('\n');
                        }

                        result.Append(currentLine);
                        // lineCount counts only flushed lines, not the line still being built.
                        lineCount++;

                        // Check if we've reached max lines
                        if (lineCount >= maxLines)
                        {
                            // When maxLines lines have been flushed, "..." is appended to the last
                            // line and the remaining words are dropped. For example, "alpha beta
                            // gamma" where no two words fit together gives "alpha\nbeta...".
                            result.Append("...");
                            return result.ToString();
                        }

                        // After a flush, the word that did not fit starts the next line.
                        currentLine.Clear();
                    }

                    // Start new line with this word
                    currentLine.Append(word);
                }
            }

            // Add any remaining text
            if (currentLine.Length > 0)
            {
                // The last partial line is appended after a newline, unless it is the only line.
                if (result.Length > 0)
                {
                    result.Append('\n');
                }

                result.Append(currentLine);
            }

            // The result can have more than maxLines lines when the final partial line is added
            // after maxLines − 1 flushed lines.
            return result.ToString();
        }
    }
}
