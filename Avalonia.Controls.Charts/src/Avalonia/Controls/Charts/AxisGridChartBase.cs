using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a chart that supports axis brush drawing.
    /// </summary>
    public interface IAxisBrushChart
    {
        /// <summary>The Axis drawing brush.</summary>
        IBrush? AxisBrush { get; }
    }

    /// <summary>
    /// Represents a chart with grid lines, axes and customizable brushes for added features.
    /// </summary>
    /// <remarks>Using brushes allows you to create new shading and effect all grid lines and axes.</remarks>
    public abstract class AxisChartBase : ChartBase, IAxisBrushChart
    {
        /// <summary>
        /// Identifies the AxisBrush Property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> AxisBrushProperty =
            AvaloniaProperty.Register<AxisChartBase, IBrush?>(nameof(AxisBrush), defaultValue: null);

        /// <summary>
        /// An AxisBrush change triggers a redraw of this chart.
        /// </summary>
        static AxisChartBase()
        {
            AffectsRender<AxisChartBase>(AxisBrushProperty);
        }

        /// <summary>The Axis drawing brush.</summary>
        public IBrush? AxisBrush
        {
            get => GetValue(AxisBrushProperty);
            set => SetValue(AxisBrushProperty, value);
        }
    }

    /// <summary>
    /// Represents a chart with grid lines, axes and customizable brushes for added features.
    /// </summary>
    /// <remarks>Using brushes allows you to create new shading and effect all grid lines and axes.</remarks>
    public abstract class AxisGridChartBase : GridLineChartBase, IAxisBrushChart
    {
        /// <summary>
        /// Identifies the AxisBrush Property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> AxisBrushProperty =
            AxisChartBase.AxisBrushProperty.AddOwner<AxisGridChartBase>();

        /// <summary>
        /// Registered again because AffectsRender applies per owner type and this class does not
        /// derive from AxisChartBase.
        /// </summary>
        static AxisGridChartBase()
        {
            AffectsRender<AxisGridChartBase>(AxisBrushProperty);
        }

        /// <summary>The Axis drawing brush.</summary>
        public IBrush? AxisBrush
        {
            get => GetValue(AxisBrushProperty);
            set => SetValue(AxisBrushProperty, value);
        }
    }
}
