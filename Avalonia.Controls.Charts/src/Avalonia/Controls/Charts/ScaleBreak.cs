using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a removed numerical range on a scalable axis.
    /// </summary>
    public class ScaleBreak : AvaloniaObject
    {
        /// <summary>
        /// Identifies the Start Property.
        /// </summary>
        public static readonly StyledProperty<double> StartProperty =
        AvaloniaProperty.Register<ScaleBreak, double>(nameof(Start), defaultValue: 0);

        /// <summary>
        /// Identifies the End Property.
        /// </summary>
        public static readonly StyledProperty<double> EndProperty =
        AvaloniaProperty.Register<ScaleBreak, double>(nameof(End), defaultValue: 0);

        /// <summary>
        /// Identifies the Stroke Property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<ScaleBreak, IBrush?>(nameof(Stroke), defaultValue: null);

        /// <summary>
        /// Identifies the StrokeThickness Property.
        /// </summary>
        public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<ScaleBreak, double>(nameof(StrokeThickness), defaultValue: 1);

        /// <summary>
        /// Gets or sets the start coordinate of the removed range.
        /// </summary>
        public double Start
        {
            // Start may be given above End; such a break is skipped rather than swapped.
            get => GetValue(StartProperty);
            set => SetValue(StartProperty, value);
        }

        /// <summary>
        /// Gets or sets the end coordinate of the removed range.
        /// </summary>
        public double End
        {
            get => GetValue(EndProperty);
            set => SetValue(EndProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to render scale-break markers.
        /// </summary>
        public IBrush? Stroke
        {
            get => GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the thickness of scale-break markers.
        /// </summary>
        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }
}
