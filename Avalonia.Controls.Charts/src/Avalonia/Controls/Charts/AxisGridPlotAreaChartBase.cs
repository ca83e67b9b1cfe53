/*
 * Adds a plot-area background brush to axis-and-grid charts by taking on the property registered
 * by PlotAreaBackgroundChartBase through AddOwner, so both share one property key and its default.
 */
namespace Avalonia.Controls.Charts
{
    using Avalonia;
    using Avalonia.Media;

    public abstract class AxisGridPlotAreaChartBase : AxisGridChartBase, IPlotAreaBackgroundChart
    {
        public static readonly StyledProperty<IBrush?> PlotAreaBackgroundProperty =
            PlotAreaBackgroundChartBase.PlotAreaBackgroundProperty.AddOwner<AxisGridPlotAreaChartBase>();

        static AxisGridPlotAreaChartBase()
        {
            // Setting a new brush now triggers a redraw of this chart.
            AffectsRender<AxisGridPlotAreaChartBase>(PlotAreaBackgroundProperty);
        }

        public IBrush? PlotAreaBackground
        {
            get => GetValue(PlotAreaBackgroundProperty);
            set => SetValue(PlotAreaBackgroundProperty, value);
        }
    }
}
