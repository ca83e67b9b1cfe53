using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a colored value range on a <see cref="LinearGaugeChart"/>
    /// </summary>
    public class LinearGaugeRange : INotifyPropertyChanged
    {
        private double start;
        private double end;
        private IBrush? brush;

        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets the range start value
        /// </summary>
        public double Start
        {
            get => start;
            // Start may exceed End; the gauge swaps them when drawing.
            set => SetField(ref start, value);
        }

        /// <summary>
        /// Gets or sets the range end value
        /// </summary>
        public double End
        {
            get => end;
            set => SetField(ref end, value);
        }

        /// <summary>
        /// Gets or sets the brush used to fill the range
        /// </summary>
        public IBrush? Brush
        {
            get => brush;
            set => SetField(ref brush, value);
        }

        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Assigning an equal value raises no PropertyChanged, so the gauge does not redraw.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            // Raised after the field is stored, so handlers read the new value.
            OnPropertyChanged(propertyName);
        }
    }
}
