using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a chart with plot area background.
    /// </summary>
    /// <remarks>Using this background allows you to create some levels and charting layers.</remarks>
    public abstract class PlotAreaBackgroundChartBase : ChartBase, IPlotAreaBackgroundChart
    {
        /// <summary>
        /// Identifies the PlotAreaBackground Property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> PlotAreaBackgroundProperty =
            AvaloniaProperty.Register<PlotAreaBackgroundChartBase, IBrush?>(nameof(PlotAreaBackground), defaultValue: null);

        /// <summary>
        /// A PlotAreaBackground change triggers a redraw.
        /// </summary>
        static PlotAreaBackgroundChartBase()
        {
            // Registered for this base type, so every derived chart redraws when the background
            // changes.
            AffectsRender<PlotAreaBackgroundChartBase>(PlotAreaBackgroundProperty);
        }

        /// <summary>The background drawing brush for plot area.</summary>
        public IBrush? PlotAreaBackground
        {
            get => GetValue(PlotAreaBackgroundProperty);
            set => SetValue(PlotAreaBackgroundProperty, value);
        }
    }
}
