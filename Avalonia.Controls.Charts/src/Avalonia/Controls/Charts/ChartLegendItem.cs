/*
 * Holds the text, brushes, marker shape, visibility, series index, source object and activation
 * callback of one legend entry. Each setter goes through SetField, which raises PropertyChanged
 * only when the value actually changes. ChartLegend listens to that event to remeasure and redraw.
 * LegendMarkerRenderer reads the brushes and MarkerShape to draw the marker.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Describes how a legend item marker should be drawn.
    /// </summary>
    public class ChartLegendItem : INotifyPropertyChanged
    {
        private string? _text;
        private IBrush? _fill;
        private IBrush? _stroke;
        private IBrush? _secondaryFill;
        private IBrush? _secondaryStroke;
        private LegendMarkerShape _markerShape;
        /// <summary>
        /// New items start visible; setting false makes the legend skip the item in both measure
        /// and render.
        /// </summary>
        private bool _isVisible = true;
        private int _seriesIndex;
        private object? _source;
        private Action? _toggleAction;

        public string? Text
        {
            get => _text;
            set => SetField(ref _text, value);
        }

        public IBrush? Fill
        {
            get => _fill;
            set => SetField(ref _fill, value);
        }

        public IBrush? Stroke
        {
            get => _stroke;
            set => SetField(ref _stroke, value);
        }

        public IBrush? SecondaryFill
        {
            get => _secondaryFill;
            set => SetField(ref _secondaryFill, value);
        }

        public IBrush? SecondaryStroke
        {
            get => _secondaryStroke;
            set => SetField(ref _secondaryStroke, value);
        }

        public LegendMarkerShape MarkerShape
        {
            get => _markerShape;
            set => SetField(ref _markerShape, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetField(ref _isVisible, value);
        }

        /// <summary>
        /// Index of the source series (or band, mark, etc.) that this legend item represents.
        /// </summary>
        public int SeriesIndex
        {
            get => _seriesIndex;
            set => SetField(ref _seriesIndex, value);
        }

        /// <summary>
        /// The source object(s) this legend item represents.
        /// </summary>
        public object? Source
        {
            get => _source;
            set => SetField(ref _source, value);
        }

        /// <summary>
        /// Callback invoked when the item is activated via pointer or keyboard.
        /// </summary>
        public Action? ToggleAction
        {
            get => _toggleAction;
            // Changing the callback also raises PropertyChanged, which the legend answers with a
            // remeasure even though nothing visible changes.
            set => SetField(ref _toggleAction, value);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with object.Equals and stores and notifies only on a difference, naming the
        /// calling property. Assigning an equal value raises nothing, so the legend does no redraw
        /// work.
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
