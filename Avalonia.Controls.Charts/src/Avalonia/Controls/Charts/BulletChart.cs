/*
 * Defines a bullet-chart control's public surface: styled properties for the measured value, the
 * target, the scale minimum and maximum, the range boundaries, the orientation and the value and
 * target brushes, plus default colors and default range boundaries. The static constructor
 * registers every one of these properties as affecting rendering, so setting any of them schedules
 * a redraw. The title is drawn bold at 14 points from the top-left corner. Accessibility comes
 * from a dedicated automation peer.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Layout;
using Avalonia.Media;
using System.Collections;
using System.Collections.Generic;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Bullet chart showing performance against target with qualitative ranges
/// </summary>
public class BulletChart : ChartBase
{
    /// <summary>
    /// The default colors are parsed once per type into static fields, not on every render pass.
    /// </summary>
    private static readonly Color DefaultRange1Brush = Color.Parse("#BDBDBD");
    private static readonly Color DefaultRange2Brush = Color.Parse("#9E9E9E");
    private static readonly Color DefaultRange3Brush = Color.Parse("#757575");
    private static readonly Color DefaultValueBrush = Color.Parse("#1976D2");
    private static readonly Color DefaultTargetBrush = Color.Parse("#F44336");
    private static readonly double[] DefaultRanges = { 30, 60, 90, 100 };

    /// <summary>
    /// The defaults of 75 for Value and 85 for Target fall inside the default 0 to 100 scale set by
    /// MinValue and MaxValue.
    /// </summary>
    public static readonly StyledProperty<double> ValueProperty =
        AvaloniaProperty.Register<BulletChart, double>(nameof(Value), 75);

    public static readonly StyledProperty<double> TargetProperty =
        AvaloniaProperty.Register<BulletChart, double>(nameof(Target), 85);

    public static readonly StyledProperty<double> MinValueProperty =
        AvaloniaProperty.Register<BulletChart, double>(nameof(MinValue), 0);

    public static readonly StyledProperty<double> MaxValueProperty =
        AvaloniaProperty.Register<BulletChart, double>(nameof(MaxValue), 100);

    /// <summary>
    /// No default value is registered, so Ranges reads as null until it is set, which is why the
    /// CLR property is declared nullable.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<double>> RangesProperty =
        AvaloniaProperty.Register<BulletChart, IEnumerable<double>>(nameof(Ranges));

    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<BulletChart, Orientation>(nameof(Orientation), Orientation.Horizontal);

    public static readonly StyledProperty<IBrush?> ValueBrushProperty =
        AvaloniaProperty.Register<BulletChart, IBrush?>(nameof(ValueBrush));

    public static readonly StyledProperty<IBrush?> TargetBrushProperty =
        AvaloniaProperty.Register<BulletChart, IBrush?>(nameof(TargetBrush));

    /// <summary>
    /// AffectsRender makes a change to any of these eight properties invalidate the visual; a new
    /// property that must trigger a redraw has to be added to this list.
    /// </summary>
    static BulletChart()
    {
        AffectsRender<BulletChart>(ValueProperty, TargetProperty, MinValueProperty, MaxValueProperty,
            RangesProperty, OrientationProperty, ValueBrushProperty, TargetBrushProperty);
    }

    /// <summary>
    /// Returns a BulletChartAutomationPeer, which reports the chart's Title as its accessible name
    /// when the title is set.
    /// </summary>
    protected override Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        return new BulletChartAutomationPeer(this);
    }

    public double Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Target
    {
        get => GetValue(TargetProperty);
        set => SetValue(TargetProperty, value);
    }

    public double MinValue
    {
        get => GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public double MaxValue
    {
        get => GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    public IEnumerable<double>? Ranges
    {
        get => GetValue(RangesProperty);
        set => SetValue(RangesProperty, value);
    }

    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public IBrush? ValueBrush
    {
        get => GetValue(ValueBrushProperty);
        set => SetValue(ValueBrushProperty, value);
    }

    public IBrush? TargetBrush
    {
        get => GetValue(TargetBrushProperty);
        set => SetValue(TargetBrushProperty, value);
    }

    /// <summary>
    /// Overrides the base title drawing with a 14-point bold title anchored at (10, 3),
    /// left-aligned rather than centered, in the effective label foreground.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var boldTypeface = CachedBoldTypeface;
        var titleText = FormattedTextCache.GetFormattedText(
            Title,
            14,
            GetEffectiveLabelForeground(),
            boldTypeface);
        
        context.DrawText(titleText, new Point(10, 3));
    }

    /// <summary>
    /// Returns value unchanged when it is finite and returns fallback otherwise, so NaN and both
    /// infinities are replaced; for example, SafeValue(double.NaN, 0) gives 0.
    /// </summary>
    private static double SafeValue(double value, double fallback)
    {
        return double.IsFinite(value) ? value : fallback;
    }
}
