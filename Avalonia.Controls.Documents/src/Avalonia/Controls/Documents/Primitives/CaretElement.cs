using System;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// The blinking caret of an editable text view. It sits over the view's content, follows its
    /// host's selection, and is shown only while enabled (the host enables it while focused).
    /// </summary>
    public class CaretElement : Control, ITextViewComponent
    {
        /// <summary>
        /// Defines the <see cref="CaretBrush"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> CaretBrushProperty =
            AvaloniaProperty.Register<CaretElement, IBrush?>(nameof(CaretBrush), Brushes.Black, inherits: true);

        private const double CaretWidth = 1;
        private readonly DispatcherTimer _blinkTimer = new() { Interval = TimeSpan.FromMilliseconds(500) };
        private IInteractiveTextHost? _host;
        private bool _blinkOn = true;

        public CaretElement()
        {
            IsHitTestVisible = false;
            _blinkTimer.Tick += (_, _) =>
            {
                _blinkOn = !_blinkOn;
                InvalidateVisual();
            };
        }

        public IBrush? CaretBrush
        {
            get => GetValue(CaretBrushProperty);
            set => SetValue(CaretBrushProperty, value);
        }

        public bool IsAttached => _host is not null;

        void ITextViewComponent.OnAttach(IInteractiveTextHost host)
        {
            ((ITextViewComponent)this).OnDetach();
            _host = host;
            host.SelectionChanged += OnSelectionChanged;
            Restart();
        }

        void ITextViewComponent.OnDetach()
        {
            if (_host is null)
                return;
            _host.SelectionChanged -= OnSelectionChanged;
            _host = null;
            _blinkTimer.Stop();
            InvalidateVisual();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == IsEnabledProperty)
                Restart();
        }

        public override void Render(DrawingContext context)
        {
            if (!IsEnabled || !_blinkOn || _host?.Selection is not { } selection || !selection.IsEmpty
                || _host.TextView is not { IsLayoutValid: true } view || CaretBrush is not { } brush)
                return;

            var rect = view.GetRectangleFromTextPosition(selection.Start, LogicalDirection.Forward);
            if (view is Visual visual && visual.TranslatePoint(rect.TopLeft, this) is { } origin)
                context.FillRectangle(brush, new Rect(origin.X, origin.Y, CaretWidth, rect.Height));
        }

        private void OnSelectionChanged(object? sender, EventArgs e) => Restart();

        private void Restart()
        {
            _blinkOn = true;
            if (IsEnabled && _host is not null)
                _blinkTimer.Start();
            else
                _blinkTimer.Stop();
            InvalidateVisual();
        }
    }
}
