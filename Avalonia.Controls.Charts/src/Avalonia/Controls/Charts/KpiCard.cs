/*
 * Draws a KPI card as stacked rows: a title, the formatted main value with its unit, a colored
 * delta with an arrow and optional subtitle, and a sparkline with a filled area beneath it. Render
 * moves a vertical cursor down the card by fixed row heights, so each row starts below the one
 * above it. RenderSparkline scales the series into the rectangle left below the rows. Every styled
 * property is registered to trigger a redraw. An automation peer reports the title as the name and
 * a text summary of the value and delta as the help text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Data;
using SkiaSharp;
using Point = Avalonia.Point;
using Rect = Avalonia.Rect;
using Size = Avalonia.Size;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A KPI card widget displaying a main value, a delta, and an optional sparkline.
/// </summary>
public class KpiCard : ChartBase
{
    public static readonly StyledProperty<double> ValueProperty =
        AvaloniaProperty.Register<KpiCard, double>(nameof(Value));

    public static readonly StyledProperty<double> DeltaProperty =
        AvaloniaProperty.Register<KpiCard, double>(nameof(Delta));

    /// <summary>
    /// Hides a base member of the same name with `new`; defaults to Percentage.
    /// </summary>
    public static new readonly StyledProperty<KpiDeltaType> DeltaTypeProperty =
        AvaloniaProperty.Register<KpiCard, KpiDeltaType>(nameof(DeltaType), KpiDeltaType.Percentage);

    public static readonly StyledProperty<double[]?> SparklineDataProperty =
        AvaloniaProperty.Register<KpiCard, double[]?>(nameof(SparklineData));

    /// <summary>
    /// Also hides a base member with `new`; Render appends it to the value only when the value is
    /// finite.
    /// </summary>
    public static new readonly StyledProperty<string?> UnitProperty =
        AvaloniaProperty.Register<KpiCard, string?>(nameof(Unit));

    public static readonly StyledProperty<string?> SubtitleProperty =
        AvaloniaProperty.Register<KpiCard, string?>(nameof(Subtitle));

    /// <summary>
    /// A .NET numeric format string passed to double.ToString in Render; it defaults to "N0".
    /// </summary>
    public static readonly StyledProperty<string> ValueFormatProperty =
        AvaloniaProperty.Register<KpiCard, string>(nameof(ValueFormat), "N0");

    public static readonly StyledProperty<IBrush?> PositiveBrushProperty =
        AvaloniaProperty.Register<KpiCard, IBrush?>(nameof(PositiveBrush));

    public static readonly StyledProperty<IBrush?> NegativeBrushProperty =
        AvaloniaProperty.Register<KpiCard, IBrush?>(nameof(NegativeBrush));
        
    public static readonly StyledProperty<IBrush?> SparklineBrushProperty =
        AvaloniaProperty.Register<KpiCard, IBrush?>(nameof(SparklineBrush));

    public static readonly StyledProperty<bool> ShowSparklineProperty =
        AvaloniaProperty.Register<KpiCard, bool>(nameof(ShowSparkline), true);

    /// <summary>
    /// AffectsRender makes a change to any of the eleven properties invalidate the visual, so
    /// Render runs again.
    /// </summary>
    static KpiCard()
    {
        AffectsRender<KpiCard>(
            ValueProperty, DeltaProperty, DeltaTypeProperty, SparklineDataProperty,
            UnitProperty, SubtitleProperty, ValueFormatProperty, PositiveBrushProperty,
            NegativeBrushProperty, SparklineBrushProperty, ShowSparklineProperty);
    }

    protected override AutomationPeer? OnCreateAutomationPeer()
    {
        return new KpiCardAutomationPeer(this);
    }

    public double Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Delta
    {
        get => GetValue(DeltaProperty);
        set => SetValue(DeltaProperty, value);
    }

    /// <summary>
    /// Determines how the delta value is interpreted and displayed
    /// </summary>
    public new KpiDeltaType DeltaType
    {
        get => GetValue(DeltaTypeProperty);
        set => SetValue(DeltaTypeProperty, value);
    }

    public double[]? SparklineData
    {
        get => GetValue(SparklineDataProperty);
        set => SetValue(SparklineDataProperty, value);
    }

    /// <summary>
    /// The unit value to display with the Value property.
    /// </summary>
    public new string? Unit
    {
        get => GetValue(UnitProperty);
        set => SetValue(UnitProperty, value);
    }

    public string? Subtitle
    {
        get => GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    public string ValueFormat
    {
        get => GetValue(ValueFormatProperty);
        set => SetValue(ValueFormatProperty, value);
    }

    public IBrush? PositiveBrush
    {
        get => GetValue(PositiveBrushProperty);
        set => SetValue(PositiveBrushProperty, value);
    }

    public IBrush? NegativeBrush
    {
        get => GetValue(NegativeBrushProperty);
        set => SetValue(NegativeBrushProperty, value);
    }

    /// <summary>
    /// Color used for the sparkline line and fill. When <c>null</c> defaults to
    /// a fixed blue; when an <see cref="ISolidColorBrush"/> is provided, the
    /// fill is derived with a 20 % alpha.
    /// </summary>
    public IBrush? SparklineBrush
    {
        get => GetValue(SparklineBrushProperty);
        set => SetValue(SparklineBrushProperty, value);
    }

    public bool ShowSparkline
    {
        get => GetValue(ShowSparklineProperty);
        set => SetValue(ShowSparklineProperty, value);
    }

    /// <summary>
    /// Fallback colors used when PositiveBrush, NegativeBrush or SparklineBrush is null.
    /// </summary>
    private static readonly Color DefaultPositiveColor = Color.Parse("#4CAF50");
    private static readonly Color DefaultNegativeColor = Color.Parse("#F44336");
    private static readonly Color DefaultSparklineColor = Color.Parse("#2196F3");

    public override void Render(DrawingContext context)
    {
        using var _ = BeginRenderDiagnosticsScope(context);

        base.Render(context);

        // Uses the size at origin because Render draws in local coordinates; a zero or negative
        // size skips all drawing.
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        double padding = 15;
        double titleH = MeasureTitleHeight();
        const double valueH = 40;
        const double deltaH = 20;
        // Reserves 50 for the sparkline only when it is shown and has at least two samples;
        // otherwise 0. This height is used only for the sparkline rectangle.
        int sparklineH = ShowSparkline && SparklineData is { Length: > 1 } ? 50 : 0;

        // The running top edge of the next row, advanced after each row is drawn.
        double cy = padding;

        // 1. Title
        if (!string.IsNullOrEmpty(Title))
        {
            var titleTypeface = CachedSemiBoldTypeface;
            var titleFt = FormattedTextCache.GetFormattedText(Title, 14, GetEffectiveLabelForeground(), titleTypeface);
            context.DrawText(titleFt, new Point(padding, cy));
            cy += titleH;
        }

        // 2. Value
        string valStr = double.IsFinite(Value) ? Value.ToString(ValueFormat ?? "N0") : "-";
        // A non-finite Value is shown as a bare "-" with no unit. A null ValueFormat falls back to
        // "N0". For example, 1234.5 with "N0" and Unit "kg" gives "1,235 kg" under a culture that
        // groups with commas.
        if (double.IsFinite(Value) && !string.IsNullOrEmpty(Unit))
        {
            valStr += " " + Unit;
        }
        var valTypeface = CachedBoldTypeface;
        var valFt = FormattedTextCache.GetFormattedText(valStr, 28, GetEffectiveLabelForeground(), valTypeface);

        context.DrawText(valFt, new Point(padding, cy));

        // Advances by a fixed 40 whatever the measured text height is.
        cy += valueH;

        // 3. Delta
        bool hasDelta = double.IsFinite(Delta) && Delta != 0;
        // A zero or non-finite Delta skips the whole row and does not advance the cursor, so the
        // subtitle is hidden too.
        if (hasDelta)
        {
            // Percentage uses one decimal, so -4.56 gives "-4.6%". The other type rounds to a
            // whole number, so -4.56 gives "-5". The minus sign comes from the format; only
            // non-negative values get an explicit "+".
            string deltaVal = DeltaType == KpiDeltaType.Percentage ? $"{(Delta >= 0 ? "+" : "")}{Delta:F1}%" : $"{(Delta >= 0 ? "+" : "")}{Delta:F0}";
            var arrow = Delta >= 0 ? "▲" : "▼";
            // Zero is already excluded, so this branch picks the positive brush only for Delta
            // greater than 0.
            var deltaBr = Delta >= 0
                ? PositiveBrush ?? SolidBrushCache.GetSolidBrush(DefaultPositiveColor, 1)
                : NegativeBrush ?? SolidBrushCache.GetSolidBrush(DefaultNegativeColor, 1);

            var deltaTypeface = CachedSemiBoldTypeface;
            var deltaFt = FormattedTextCache.GetFormattedText(arrow + " " + deltaVal, 12, deltaBr, deltaTypeface);
            context.DrawText(deltaFt, new Point(padding, cy));

            if (!string.IsNullOrEmpty(Subtitle))
            {
                var subFt = FormattedTextCache.GetFormattedText("  " + Subtitle, 11, GetEffectiveLabelForeground(), CachedTypeface);
                // Placed right after the delta text using its measured width, and shifted down by
                // 1 for the smaller font.
                context.DrawText(subFt, new Point(padding + deltaFt.Width, cy + 1));
            }

            cy += deltaH;
        }

        // 4. Sparkline
        if (ShowSparkline && SparklineData is { Length: > 1 })
        {
            // Adds a 5-unit gap between the last text row and the sparkline.
            cy += 5;
            // Spans the card width minus padding on both sides.
            double drawW = bounds.Width - padding * 2;
            var sparkRect = new Rect(padding, cy, drawW, sparklineH);

            RenderSparkline(context, sparkRect);
        }

        if (AreRenderDiagnosticsEnabled)
        {
            // Counts every sample when the sparkline is shown, including non-finite ones that are
            // not drawn.
            int sparklinePoints = ShowSparkline && SparklineData?.Length > 1
                ? SparklineData.Length
                : 0;

            RecordRenderedDataPoints(1);
            // The geometry tally is a base of 2, plus 1 when the delta row is drawn, plus one per
            // sparkline sample.
            RecordRenderGeometry(2 + (hasDelta ? 1 : 0) + sparklinePoints);
        }
    }

    private void RenderSparkline(DrawingContext ctx, Rect rect)
    {
        // Repeats the caller's check so the method is safe to call on its own.
        if (SparklineData == null || SparklineData.Length < 2) return;

        // Scans only finite samples for min and max; NaN and infinities are skipped.
        double minVal = double.MaxValue;
        double maxVal = double.MinValue;
        int finiteCount = 0;
        for (int i = 0; i < SparklineData.Length; i++)
        {
            double value = SparklineData[i];
            if (!double.IsFinite(value)) continue;
            if (value < minVal) minVal = value;
            if (value > maxVal) maxVal = value;
            finiteCount++;
        }

        // Fewer than two finite samples cannot form a line, so nothing is drawn.
        if (finiteCount < 2) return;
        double range = maxVal - minVal;
        // A flat series would divide by zero. The range becomes the larger of 1 and 10% of |max|,
        // so all samples at 50 give a range of 5 and sit on the bottom edge.
        if (range == 0) range = Math.Max(1, Math.Abs(maxVal) * 0.1);

        // PointBuffer is shared state, so it is cleared before reuse.
        PointBuffer.Clear();
        var points = PointBuffer;
        // Spaces samples evenly, so a width of 200 with 5 samples gives a step of 50.
        double stepX = SparklineData.Length > 1 ? rect.Width / (SparklineData.Length - 1) : 0;
        // If the shared helper fails or the step is not positive, the points are rebuilt by the
        // loop below.
        if (stepX <= 0 || !ChartPointMath.TryBuildLinePoints(
                SparklineData,
                points,
                rect.Width,
                rect.Left,
                rect.Bottom,
                rect.Height,
                stepX,
                0,
                minVal,
                minVal + range,
                1,
                null))
        {
            // Non-finite samples are dropped but keep their index spacing, so the line joins their
            // finite neighbors directly. Y grows upward from the bottom: with min 10, range 20,
            // height 50 and value 20, y is bottom minus 25.
            points.Clear();
            for (int i = 0; i < SparklineData.Length; i++)
            {
                if (!double.IsFinite(SparklineData[i])) continue;
                double x = rect.Left + (double)i / (SparklineData.Length - 1) * rect.Width;
                double y = rect.Bottom - ((SparklineData[i] - minVal) / range * rect.Height);
                points.Add(new Point(x, y));
            }
        }

        // Draw line. Animation ramps line and fill alpha from 0 → target on entry.
        var animProgress = AnimationProgress;
        // Solid brushes get their opacity scaled by animation progress; other brush types are
        // drawn at full strength.
        var baseBrush = SparklineBrush ?? SolidBrushCache.GetSolidBrush(DefaultSparklineColor, 1);
        var lineBrush = baseBrush is ISolidColorBrush ? SolidBrushCache.GetBrushWithOpacity(baseBrush, animProgress) : baseBrush;
        var pen = PenCache.GetPen(lineBrush, 2, null, PenLineCap.Flat, PenLineJoin.Miter);

        // Draws one segment per consecutive pair, so n points give n-1 segments.
        for (int i = 1; i < points.Count; i++)
        {
            ctx.DrawLine(pen, points[i - 1], points[i]);
        }

        // Fill
        var fillPoints = _kpiFillPointBuffer;
        // Copies the line points and then closes the shape down to the bottom-right and
        // bottom-left corners, giving the area under the line.
        fillPoints.Clear();
        fillPoints.AddRange(points);
        fillPoints.Add(new Point(rect.Right, rect.Bottom));
        fillPoints.Add(new Point(rect.Left, rect.Bottom));

        // A non-solid SparklineBrush cannot be faded, so the fill falls back to the default color
        // at 20% scaled by progress.
        var fillBrush = baseBrush is ISolidColorBrush
            ? SolidBrushCache.GetBrushWithOpacity(baseBrush, 0.2 * animProgress)
            : SolidBrushCache.GetSolidBrush(DefaultSparklineColor, Math.Clamp(0.2 * animProgress, 0.0, 1.0));

        var fillGeom = new PolylineGeometry(fillPoints, true);
        ctx.DrawGeometry(fillBrush, null, fillGeom);
    }

    /// <summary>
    /// Reused across renders for the fill polygon.
    /// </summary>
    private readonly List<Point> _kpiFillPointBuffer = new();

}

internal class KpiCardAutomationPeer : ChartAutomationPeer
{
    internal KpiCardAutomationPeer(KpiCard owner) : base(owner) { }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;
    protected override string GetClassNameCore() => "KpiCard";
    /// <summary>
    /// Uses the card title when it is set; otherwise falls back to the base name.
    /// </summary>
    protected override string? GetNameCore()
    {
        var kpi = (KpiCard)Owner;
        if (!string.IsNullOrEmpty(kpi.Title)) return kpi.Title;
        return base.GetNameCore();
    }

    /// <summary>
    /// A non-finite Delta omits the delta part. The sign sections always print a sign, so a zero
    /// delta still reads "+0.0%", unlike Render, which hides zero. For example, value 1500 with
    /// delta 2.5 as a percentage gives "KPI card showing value 1,500 with delta +2.5%".
    /// </summary>
    protected override string GetHelpTextCore()
    {
        var kpi = (KpiCard)Owner;
        if (!double.IsFinite(kpi.Delta))
            return $"KPI card showing value {kpi.Value:N0}";
        return kpi.DeltaType == KpiDeltaType.Percentage
            ? $"KPI card showing value {kpi.Value:N0} with delta {kpi.Delta:+0.0;-0.0}%"
            : $"KPI card showing value {kpi.Value:N0} with delta {kpi.Delta:+0;-0}";
    }
}
