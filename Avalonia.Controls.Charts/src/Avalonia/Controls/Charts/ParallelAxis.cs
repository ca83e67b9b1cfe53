/*
 * Describes one axis as an AvaloniaObject, so each setting is a styled property that can be bound
 * or styled. An axis holds a header text, a ValuePath naming the property to read from each item,
 * and a numeric range that defaults to 0 through 100.
 */
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    public class ParallelAxis : AvaloniaObject
    {
        public static readonly StyledProperty<string?> HeaderProperty =
            AvaloniaProperty.Register<ParallelAxis, string?>(nameof(Header));

        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<ParallelAxis, string?>(nameof(ValuePath));

        /// <summary>
        /// Minimum and Maximum are independent properties. Nothing here keeps Minimum below
        /// Maximum.
        /// </summary>
        public static readonly StyledProperty<double> MinimumProperty =
            AvaloniaProperty.Register<ParallelAxis, double>(nameof(Minimum), 0);

        public static readonly StyledProperty<double> MaximumProperty =
            AvaloniaProperty.Register<ParallelAxis, double>(nameof(Maximum), 100);

        public string? Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string? ValuePath
        {
            get => GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }

        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
    }
}
