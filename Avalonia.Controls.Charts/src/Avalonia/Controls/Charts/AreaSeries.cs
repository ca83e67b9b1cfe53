using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A line whose area down to the value axis' baseline is filled.
/// </summary>
public class AreaSeries : CartesianSeries
{
    public static readonly StyledProperty<double> FillOpacityProperty =
        AvaloniaProperty.Register<AreaSeries, double>(nameof(FillOpacity), 0.4);

    static AreaSeries()
    {
        AffectsRender<AreaSeries>(FillOpacityProperty);
    }

    /// <summary>Gets or sets the opacity of the filled area.</summary>
    public double FillOpacity { get => GetValue(FillOpacityProperty); set => SetValue(FillOpacityProperty, value); }

    protected internal override bool SupportsContinuousHorizontalAxis => true;

    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Band;

    public override void RenderSeries(in SeriesRenderContext context)
    {
        var chart = context.Chart;
        var plot = context.PlotArea;
        var points = chart.ResolveSeriesPointsWithItems(plot, this, context.Categories, context.AxisMin, context.AxisMax, context.CategoryMap, context.MinX, context.MaxX);
        if (points.Count == 0)
            return;

        var baselineValue = System.Math.Clamp(0, System.Math.Min(context.AxisMin, context.AxisMax), System.Math.Max(context.AxisMin, context.AxisMax));
        var baseline = plot.Bottom - chart.ValueToNormalizedPosition(baselineValue, context.AxisMin, context.AxisMax) * plot.Height;
        var fill = new StreamGeometry();
        var line = new StreamGeometry();
        using (var fillContext = fill.Open())
        using (var lineContext = line.Open())
        {
            Point? first = null, last = null;
            foreach (var point in points)
            {
                var p = point.Point;
                if (!double.IsFinite(p.X) || !double.IsFinite(p.Y))
                    continue;
                if (first == null)
                {
                    fillContext.BeginFigure(new Point(p.X, baseline), true);
                    lineContext.BeginFigure(p, false);
                    first = p;
                }
                else
                {
                    lineContext.LineTo(p);
                }

                fillContext.LineTo(p);
                last = p;
            }

            if (first != null)
            {
                fillContext.LineTo(new Point(last!.Value.X, baseline));
                fillContext.EndFigure(true);
                lineContext.EndFigure(false);
            }
        }

        var dc = context.DrawingContext;
        using (ChartBase.PushAnimatedClip(dc, plot, AnimationProgress, true, 0))
        {
            dc.DrawGeometry(SolidBrushCache.GetBrushWithOpacity(context.FillBrush, FillOpacity), null, fill);
            if (StrokeThickness > 0 && context.StrokeBrush != null)
                dc.DrawGeometry(null, PenCache.GetPen(context.StrokeBrush, StrokeThickness, StrokeDashStyle, StrokeLineCap, StrokeLineJoin), line);
        }

        SeriesRenderer.DrawPointMarkers(in context, this, points, plainDots: false);
    }
}
