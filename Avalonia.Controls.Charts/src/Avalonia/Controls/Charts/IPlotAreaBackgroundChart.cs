using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a chart that supports plot area background.
    /// </summary>
    public interface IPlotAreaBackgroundChart
    {
        /// <summary>The background drawing brush for plot area.</summary>
        IBrush? PlotAreaBackground { get; }
    }
}
