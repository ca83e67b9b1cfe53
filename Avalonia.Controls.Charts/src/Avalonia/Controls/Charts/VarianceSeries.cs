using System.Linq;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
    {
/// <summary>
/// Represents a variance chart series that displays deviation from a baseline.
/// </summary>
/// <remarks>
/// <para>
/// VarianceSeries is a specialized bar chart for displaying positive and negative variances:
/// 1. Positive and negative bars use different colors for instant visual distinction
/// 2. Always shows a baseline/zero line for reference
/// 3. Supports comparative analysis (actual vs budget, sales vs targets)
/// 4. Colors: Green (#4CAF50, positive) and Red (#F44336, negative) by default
/// </para>
/// <para>
/// Use cases: Actual vs Budget, Sales Variance, Performance vs Target, Financial Analysis
/// </para>
/// </remarks>
public class VarianceSeries : CartesianSeries {
        /// <summary>
        /// Default positive variance brush (green).
        /// </summary>
        private static readonly Color DefaultPositiveColor = Color.Parse("#4CAF50");

        /// <summary>
        /// Default negative variance brush (red).
        /// </summary>
        private static readonly Color DefaultNegativeColor = Color.Parse("#F44336");

        /// <summary>
        /// Gets or sets the baseline value for variance calculations.
        /// Variance is calculated as (YValue - Baseline).
        /// </summary>
        public double Baseline {
            // Bars are measured from this value, so changing it moves the zero line of every bar.
            get { return GetValue(BaselineProperty); }
            set { SetValue(BaselineProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Baseline"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<double> BaselineProperty =
            AvaloniaProperty.Register<VarianceSeries, double>(nameof(Baseline), 0.0);

        /// <summary>
        /// Gets or sets the brush used for positive variance bars (above baseline).
        /// Default is green (#4CAF50).
        /// </summary>
        public IBrush PositiveBrush {
            // Defaults to null through registration; the green default color is not assigned here.
            get { return GetValue(PositiveBrushProperty); }
            set { SetValue(PositiveBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PositiveBrush"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<IBrush> PositiveBrushProperty =
            AvaloniaProperty.Register<VarianceSeries, IBrush>(nameof(PositiveBrush));

        /// <summary>
        /// Gets or sets the brush used for negative variance bars (below baseline).
        /// Default is red (#F44336).
        /// </summary>
        public IBrush NegativeBrush {
            // Defaults to null through registration, as with the positive brush.
            get { return GetValue(NegativeBrushProperty); }
            set { SetValue(NegativeBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="NegativeBrush"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<IBrush> NegativeBrushProperty =
            AvaloniaProperty.Register<VarianceSeries, IBrush>(nameof(NegativeBrush));

        /// <summary>
        /// Gets or sets the width of variance bars (0.0 to 1.0).
        /// </summary>
        public double BarWidth {
            // Documented as a 0.0 to 1.0 fraction, but no range is enforced here.
            get { return GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BarWidth"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<double> BarWidthProperty =
            AvaloniaProperty.Register<VarianceSeries, double>(nameof(BarWidth), 0.6);

        /// <summary>
        /// Gets or sets the corner radius for variance bars.
        /// </summary>
        public CornerRadius BarCornerRadius {
            // Defaults to a uniform radius of 2 on every corner.
            get { return GetValue(BarCornerRadiusProperty); }
            set { SetValue(BarCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BarCornerRadius"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<CornerRadius> BarCornerRadiusProperty =
            AvaloniaProperty.Register<VarianceSeries, CornerRadius>(nameof(BarCornerRadius), new CornerRadius(2));

        /// <summary>
        /// Every property listed here triggers a redraw when it changes; a new visual property must
        /// be added to this list or changes to it will not repaint.
        /// </summary>
        static VarianceSeries () {
            AffectsRender<VarianceSeries>(
                BaselineProperty,
                PositiveBrushProperty,
                NegativeBrushProperty,
                BarWidthProperty,
                BarCornerRadiusProperty
            );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VarianceSeries"/> class.
        /// </summary>
        public VarianceSeries () {
        }
    }
}
