using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
    {
/// <summary>
/// Represents a waterfall chart series that displays cumulative effect of sequential values
/// through floating bars and connector lines.
/// </summary>
/// <remarks>
/// <para>
/// WaterfallSeries is a specialized bar chart for displaying cumulative values:
/// 1. Floating bars show incremental changes (positive or negative)
/// 2. Connector lines link bars for clarity
/// 3. Positive values use green, negative use red
/// 4. Optional "Total" category for final cumulative value
/// 5. Running total calculation automatic
/// </para>
/// <para>
/// Use cases: Financial statements, budget analysis, inventory tracking, P&amp;L statements
/// </para>
/// </remarks>
public class WaterfallSeries : CartesianSeries {
        /// <summary>
        /// Default positive brush (green).
        /// </summary>
        private static readonly Color DefaultPositiveColor = Color.Parse("#4CAF50");

        /// <summary>
        /// Default negative brush (red).
        /// </summary>
        private static readonly Color DefaultNegativeColor = Color.Parse("#F44336");

        /// <summary>
        /// Default total brush (blue).
        /// </summary>
        private static readonly Color DefaultTotalColor = Color.Parse("#2196F3");

        /// <summary>
        /// Gets or sets the brush used for positive value bars.
        /// </summary>
        public IBrush PositiveBrush {
            // Defaults to null; DefaultPositiveColor is not applied by the registration.
            get { return GetValue(PositiveBrushProperty); }
            set { SetValue(PositiveBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PositiveBrush"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<IBrush> PositiveBrushProperty =
            AvaloniaProperty.Register<WaterfallSeries, IBrush>(nameof(PositiveBrush));

        /// <summary>
        /// Gets or sets the brush used for negative value bars.
        /// </summary>
        public IBrush NegativeBrush {
            get { return GetValue(NegativeBrushProperty); }
            set { SetValue(NegativeBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="NegativeBrush"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<IBrush> NegativeBrushProperty =
            AvaloniaProperty.Register<WaterfallSeries, IBrush>(nameof(NegativeBrush));

        /// <summary>
        /// Gets or sets the brush used for total/endpoint bars.
        /// </summary>
        public IBrush TotalBrush {
            // Used for bars matching TotalCategory, shown in blue by default per the default total
            // color.
            get { return GetValue(TotalBrushProperty); }
            set { SetValue(TotalBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="TotalBrush"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<IBrush> TotalBrushProperty =
            AvaloniaProperty.Register<WaterfallSeries, IBrush>(nameof(TotalBrush));

        /// <summary>
        /// Gets or sets the width of waterfall bars (0.0 to 1.0).
        /// </summary>
        public double BarWidth {
            // Defaults to 0.7, wider than the variance series default of 0.6.
            get { return GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BarWidth"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<double> BarWidthProperty =
            AvaloniaProperty.Register<WaterfallSeries, double>(nameof(BarWidth), 0.7);

        /// <summary>
        /// Gets or sets whether to display connector lines between bars.
        /// </summary>
        public bool ShowConnectorLines {
            // On by default, so connectors appear unless turned off.
            get { return GetValue(ShowConnectorLinesProperty); }
            set { SetValue(ShowConnectorLinesProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowConnectorLines"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowConnectorLinesProperty =
            AvaloniaProperty.Register<WaterfallSeries, bool>(nameof(ShowConnectorLines), true);

        /// <summary>
        /// Gets or sets the category that should be displayed as a total bar.
        /// </summary>
        public string TotalCategory {
            // Null by default, in which case no category is marked as a total.
            get { return GetValue(TotalCategoryProperty); }
            set { SetValue(TotalCategoryProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="TotalCategory"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<string> TotalCategoryProperty =
            AvaloniaProperty.Register<WaterfallSeries, string>(nameof(TotalCategory));

        /// <summary>
        /// Each property listed here triggers a redraw when it changes; a new visual property must
        /// be added to this list or changes to it will not repaint.
        /// </summary>
        static WaterfallSeries () {
            AffectsRender<WaterfallSeries>(
                PositiveBrushProperty,
                NegativeBrushProperty,
                TotalBrushProperty,
                BarWidthProperty,
                ShowConnectorLinesProperty,
                TotalCategoryProperty
            );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallSeries"/> class.
        /// </summary>
        public WaterfallSeries () {
        }
    }
}
