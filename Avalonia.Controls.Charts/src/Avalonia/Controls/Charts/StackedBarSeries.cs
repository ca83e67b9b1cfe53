/*
 * Holds the styled properties of the StackedBarSeries: a stack group name that defaults to
 * "default", a bar width that defaults to 0.7 and a corner radius that defaults to zero. The
 * static constructor registers all three with AffectsRender, so changing any of them causes the
 * control to be redrawn. No rendering code is part of this type.
 */
using Avalonia;

namespace Avalonia.Controls.Charts;

public class StackedBarSeries : CartesianSeries
{
    public static readonly StyledProperty<string> StackGroupProperty =
        AvaloniaProperty.Register<StackedBarSeries, string>(nameof(StackGroup), "default");

    public static readonly StyledProperty<double> BarWidthProperty =
        AvaloniaProperty.Register<StackedBarSeries, double>(nameof(BarWidth), 0.7);

    public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
        AvaloniaProperty.Register<StackedBarSeries, CornerRadius>(
            nameof(BarCornerRadius),
            new CornerRadius(0));

    static StackedBarSeries()
    {
        AffectsRender<StackedBarSeries>(StackGroupProperty, BarWidthProperty, BarCornerRadiusProperty);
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
