/*
 * Draws bar-chart values as copies of a vector symbol, each scaled into its bar rectangle. The
 * symbol comes from TryCreateGeometry, which accepts either a Geometry or a path-data string.
 * TryRenderDenseBatched is a fast path for large numeric data sets. It builds one rectangle per
 * point in two lists owned by the chart, then passes each list to DrawBatch, which calls
 * DrawOneSymbol once per rectangle. DrawOneSymbol maps the symbol's own bounds onto that rectangle
 * according to RenderMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class PictorialBarSeries : CartesianSeries
{
    /// <summary>
    /// Typed as object so it can hold either a Geometry instance or path-data text;
    /// TryCreateGeometry handles both.
    /// </summary>
    public static readonly StyledProperty<object?> GeometryProperty =
        AvaloniaProperty.Register<PictorialBarSeries, object?>(nameof(Geometry));

    public static readonly StyledProperty<PictorialRenderMode> RenderModeProperty =
        AvaloniaProperty.Register<PictorialBarSeries, PictorialRenderMode>(
            nameof(RenderMode), PictorialRenderMode.Stretch);

    public static readonly StyledProperty<double> SymbolSizeProperty =
        AvaloniaProperty.Register<PictorialBarSeries, double>(nameof(SymbolSize), 20);

    public static readonly StyledProperty<double> SymbolSpacingProperty =
        AvaloniaProperty.Register<PictorialBarSeries, double>(nameof(SymbolSpacing), 5);

    static PictorialBarSeries()
    {
        AffectsRender<PictorialBarSeries>(
            GeometryProperty,
            RenderModeProperty,
            SymbolSizeProperty,
            SymbolSpacingProperty);
    }

    public object? Geometry
    {
        get => GetValue(GeometryProperty);
        set => SetValue(GeometryProperty, value);
    }

    public PictorialRenderMode RenderMode
    {
        get => GetValue(RenderModeProperty);
        set => SetValue(RenderModeProperty, value);
    }

    public double SymbolSize
    {
        get => GetValue(SymbolSizeProperty);
        set => SetValue(SymbolSizeProperty, value);
    }

    public double SymbolSpacing
    {
        get => GetValue(SymbolSpacingProperty);
        set => SetValue(SymbolSpacingProperty, value);
    }

    private bool TryRenderDenseBatched(in SeriesRenderContext context, int groupIndex, Geometry geometry)
    {
        // Any feature that needs per-point state (markers, labels, highlight, selection, per-point
        // brushes, animation in progress, cached points, GPU rendering) rules out the batch. Only
        // Clip and Stretch qualify, because those are the two modes DrawOneSymbol can draw.
        bool skipBatch = context.Chart.IsUsingGpuAcceleration(this) ||
                         HasCachedPoints ||
                         AnimationProgress < 1.0 ||
                         ShowMarkers ||
                         ShowLabels ||
                         IsHighlightEnabled ||
                         IsSelectionEnabled ||
                         !string.IsNullOrEmpty(PointBrushPath) ||
                         RenderMode is not (PictorialRenderMode.Clip or PictorialRenderMode.Stretch);
        if (skipBatch ||
            ItemsSource is not IList items ||
            !ChartPointMath.HasNumericFirstItem(items))
        {
            return false;
        }


        int pointCount = items.Count;
        double effectiveCategoryCount = context.GetEffectiveCategoryCount(pointCount);
        // Batching only pays off for dense data, so 1000 or fewer effective categories go to the
        // regular path.
        if (effectiveCategoryCount <= 1000.0)
        {
            return false;
        }

        Rect plotArea = context.PlotArea;
        double categoryWidth = plotArea.Width / effectiveCategoryCount;
        if (categoryWidth <= 0 || !double.IsFinite(categoryWidth))
        {
            return false;
        }

        int groupCount = Math.Max(1, context.Chart.GroupedSeriesCount);
        // Bars share 80% of each category slot. With a 1000px plot, 2000 categories and two
        // grouped series, categoryWidth is 0.5 and barWidth is 0.2. Spacing is then clamped up to
        // 1.0. For groupIndex 1, categoryOffset is (0.5 - 0.4) / 2 + 0.2 = 0.25.
        double barWidth = categoryWidth * 0.8 / groupCount;
        double spacing = Math.Max(1.0, barWidth);
        double groupOffset = groupIndex * barWidth;
        double categoryOffset = (categoryWidth - barWidth * groupCount) / 2.0 + groupOffset;
        // These are fields of the chart, not locals. TryBuildRangeRects fills them, and their
        // combined count feeds the diagnostics below.
        List<Rect> positiveRects = context.Chart.segmentBounds;
        List<Rect> negativeRects = context.Chart.columnBounds;
        CartesianChart chart = context.Chart;
        double axisMin = context.AxisMin;
        double axisMax = context.AxisMax;
        if (!ChartPointMath.TryBuildRangeRects(
            items,
            positiveRects,
            negativeRects,
            plotArea.Width,
            plotArea.Left,
            plotArea.Bottom,
            plotArea.Height,
            categoryWidth,
            context.MinX,
            axisMin,
            axisMax,
            axisMin,
            plotArea.Bottom,
            categoryOffset,
            spacing,
            1.0,
            value => chart.ValueToNormalizedPosition(value, axisMin, axisMax)))
        {
            // Returning false here, or at any earlier exit, sends rendering back to the caller's
            // non-batched path.
            return false;
        }

        DashStyle strokeDashStyle = StrokeDashStyle;
        IPen? pen = StrokeThickness > 0
            ? PenCache.GetPen(context.StrokeBrush, StrokeThickness, strokeDashStyle, StrokeLineCap, StrokeLineJoin)
            : null;

        int renderedCount = positiveRects.Count + negativeRects.Count;
        // The clip keeps symbols scaled to out-of-range rectangles from painting outside the plot.
        using (context.DrawingContext.PushClip(plotArea))
        {
            DrawBatch(in context, geometry, positiveRects, context.FillBrush, pen);
            // Both lists are drawn with the same fill and pen; the split only affects how
            // rectangles are produced.
            DrawBatch(in context, geometry, negativeRects, context.FillBrush, pen);
        }

        if (context.Chart.AreRenderDiagnosticsEnabled)
        {
            context.Chart.RecordRenderSourceDataPoints(items.Count);
            context.Chart.RecordRenderedDataPoints(renderedCount);
            // Decimation is recorded as source count against drawn rectangles, so points that
            // produced no rectangle appear as decimated.
            context.Chart.RecordDecimatedDataPoints(items.Count, renderedCount);
            context.Chart.RecordRenderGeometry(renderedCount);
        }

        return true;
    }

    private void DrawBatch(in SeriesRenderContext context, Geometry prototype, List<Rect> rects, IBrush? fill, IPen? pen)
    {
        for (int i = 0; i < rects.Count; i++)
        {
            DrawOneSymbol(context.DrawingContext, context.PlotArea, prototype, rects[i], fill, pen);
        }
    }

    private void DrawOneSymbol(
        DrawingContext drawingContext,
        Rect plotArea,
        Geometry prototype,
        Rect target,
        IBrush? fill,
        IPen? pen)
    {
        Rect source = prototype.Bounds;
        // Zero-sized or non-finite symbol bounds would make the scale factors divide by zero, so
        // such symbols and empty targets are skipped.
        if (!HasPositiveSize(source) || target.Width <= 0 || target.Height <= 0)
        {
            return;
        }

        if (RenderMode == PictorialRenderMode.Stretch)
        {
            // Maps the symbol's bounds exactly onto the target. For source (10,10,20,40) and
            // target (100,50,5,80), the scale is 0.25 by 2 and the offset is (97.5, 30). The
            // symbol's left edge at x = 10 therefore lands at 10 * 0.25 + 97.5 = 100.
            double scaleX = target.Width / source.Width;
            double scaleY = target.Height / source.Height;
            Matrix transform =
                Matrix.CreateScale(scaleX, scaleY) *
                Matrix.CreateTranslation(target.X - source.X * scaleX, target.Y - source.Y * scaleY);
            using (drawingContext.PushTransform(transform))
            {
                drawingContext.DrawGeometry(fill, pen, prototype);
            }
        }
        else if (RenderMode == PictorialRenderMode.Clip)
        {
            // Clip mode stretches the symbol over the full plot height and
            // uses the bar rect as the clip window: only the portion of the
            // symbol that falls inside the bar is drawn.
            double scale = target.Width / source.Width;
            double plotHeight = plotArea.Height;
            double scaleY = plotHeight / source.Height;
            double barBottom = plotArea.Bottom;
            // barTop is the plot's top edge, so the symbol spans the whole plot height whatever
            // the bar's height.
            double barTop = barBottom - plotHeight;
            // The clip is pushed before the transform, so the target rectangle stays in plot
            // coordinates rather than symbol coordinates.
            using (drawingContext.PushClip(target))
            using (drawingContext.PushTransform(
                Matrix.CreateScale(scale, scaleY) *
                Matrix.CreateTranslation(target.X - source.X * scale, barTop - source.Y * scaleY)))
            {
                drawingContext.DrawGeometry(fill, pen, prototype);
            }
        }
    }

    /// <summary>
    /// A Geometry value is returned as is. A string is parsed again on every call, and a string
    /// that fails to parse is reported and treated like a missing geometry.
    /// </summary>
    private bool TryCreateGeometry([NotNullWhen(true)] out Geometry? geometry)
    {
        if (Geometry is Geometry parsed)
        {
            geometry = parsed;
            return true;
        }

        if (Geometry is string s && LooksLikePathData(s))
        {
            try
            {
                geometry = StreamGeometry.Parse(s);
                return true;
            }
            catch (Exception ex)
            {
                // The parse exception is reported rather than rethrown, so bad path text makes
                // this method return false instead of breaking rendering.
                PropertyAccessor.ReportWarning("parsing pictorial geometry '" + s + "'", ex);
            }
        }

        geometry = null;
        return false;
    }

    private static bool LooksLikePathData(string s)
    {
        // Path data begins with an 'M' (moveTo) command or an 'F' fill-rule
        // prefix. This guards against feeding arbitrary user text — a typo,
        // a label string — into StreamGeometry.Parse and making the
        // throw/catch path the common case.
        string trimmed = s.TrimStart();
        // The moveTo check accepts both the absolute 'M' and the relative 'm' command.
        return trimmed.StartsWith("M", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("F", StringComparison.Ordinal);
    }

    /// <summary>
    /// Besides rejecting zero or negative sizes, this check also rejects infinite widths or
    /// heights, which would otherwise yield scale factors of zero or NaN.
    /// </summary>
    private static bool HasPositiveSize(Rect rect)
    {
        return rect.Width > 0 && rect.Height > 0 &&
               double.IsFinite(rect.Width) && double.IsFinite(rect.Height);
    }

}
