using Avalonia;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a chart that supports grid line area.
    /// </summary>
    public interface IGridLineBrushChart
    {
        /// <summary>The GridLine drawing brush.</summary>
        IBrush? GridLineBrush { get; }
    }

    /// <summary>
    /// Represents a chart with grid lines and customizable brushes.
    /// </summary>
    /// <remarks>Using brushes allows you to create new shading and others features.</remarks>
    public abstract class GridLineChartBase : ChartBase, IGridLineBrushChart
    {
        /// <summary>
        /// Identifies the GridLineBrush Property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> GridLineBrushProperty =
            AvaloniaProperty.Register<GridLineChartBase, IBrush?>(nameof(GridLineBrush), defaultValue: null);

        /// <summary>
        /// A GridLineBrush change triggers a redraw.
        /// </summary>
        static GridLineChartBase()
        {
            // Registered here because this class owns the property; subclasses inherit the
            // behaviour.
            AffectsRender<GridLineChartBase>(GridLineBrushProperty);
        }

        /// <summary>The GridLine drawing brush.</summary>
        public IBrush? GridLineBrush
        {
            get => GetValue(GridLineBrushProperty);
            set => SetValue(GridLineBrushProperty, value);
        }
    }
}
