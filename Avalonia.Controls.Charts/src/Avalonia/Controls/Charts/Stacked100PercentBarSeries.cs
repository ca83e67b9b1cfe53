/*
 * Holds the styled properties of the Stacked100PercentBarSeries: a stack group name that defaults
 * to "default", a bar width that defaults to 0.7 and a corner radius that defaults to zero. The
 * static constructor registers all three with AffectsRender, so setting any of them invalidates
 * the control's visual and causes a redraw. No drawing code is part of this type.
 */
using Avalonia;

namespace Avalonia.Controls.Charts;

public class Stacked100PercentBarSeries : CartesianSeries
{
    public static readonly StyledProperty<string> StackGroupProperty =
        AvaloniaProperty.Register<Stacked100PercentBarSeries, string>(nameof(StackGroup), "default");

    public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<Stacked100PercentBarSeries, double>(nameof(BarWidth), 0.7);

    public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
        AvaloniaProperty.Register<Stacked100PercentBarSeries, CornerRadius>(
            nameof(BarCornerRadius),
            new CornerRadius(0));

    static Stacked100PercentBarSeries()
    {
        AffectsRender<Stacked100PercentBarSeries>(StackGroupProperty, BarWidthProperty, BarCornerRadiusProperty);
    }

    public string StackGroup
    {
        get => GetValue(StackGroupProperty);
        set => SetValue(StackGroupProperty, value);
    }

    public double BarWidth
    {
        get => GetValue(BarWidthProperty);
        set => SetValue(BarWidthProperty, value);
    }

    public CornerRadius BarCornerRadius
    {
        get => GetValue(BarCornerRadiusProperty);
        set => SetValue(BarCornerRadiusProperty, value);
    }
}
