/*
 * Gives selectable charts the same plot-area background brush through AddOwner, so one property
 * key serves both bases and fulfils IPlotAreaBackgroundChart.
 */
namespace Avalonia.Controls.Charts
{
    using Avalonia;
    using Avalonia.Media;

    public abstract class SelectablePlotAreaBackgroundChartBase : SelectableChartBase, IPlotAreaBackgroundChart
    {
        public static readonly StyledProperty<IBrush?> PlotAreaBackgroundProperty =
            PlotAreaBackgroundChartBase.PlotAreaBackgroundProperty.AddOwner<SelectablePlotAreaBackgroundChartBase>();

        static SelectablePlotAreaBackgroundChartBase()
        {
            // Without this registration, changing the brush would not invalidate the visual, and
            // the old fill would stay until some other redraw.
            AffectsRender<SelectablePlotAreaBackgroundChartBase>(PlotAreaBackgroundProperty);
        }

        public IBrush? PlotAreaBackground
        {
            get => GetValue(PlotAreaBackgroundProperty);
            set => SetValue(PlotAreaBackgroundProperty, value);
        }
    }
}
