using System;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A span that links to a URI.
    /// </summary>
    public class RichHyperlink : RichSpan
    {
        /// <summary>
        /// Defines the <see cref="NavigateUri"/> property.
        /// </summary>
        public static readonly StyledProperty<Uri?> NavigateUriProperty =
            AvaloniaProperty.Register<RichHyperlink, Uri?>(nameof(NavigateUri));

        /// <summary>
        /// Defines the <see cref="ToolTip"/> property.
        /// </summary>
        public static readonly StyledProperty<object?> ToolTipProperty =
            AvaloniaProperty.Register<RichHyperlink, object?>(nameof(ToolTip));

        /// <summary>
        /// Raised by the view that shows the link when the link is activated.
        /// </summary>
        public static readonly RoutedEvent<RequestNavigateEventArgs> RequestNavigateEvent =
            RoutedEvent.Register<RichHyperlink, RequestNavigateEventArgs>("RequestNavigate", RoutingStrategies.Bubble);

        public Uri? NavigateUri
        {
            get => GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        public object? ToolTip
        {
            get => GetValue(ToolTipProperty);
            set => SetValue(ToolTipProperty, value);
        }

        private bool _isPressed;

        // The control that shows the link passes on the pointer events over the link's text: the
        // pointer turns into a hand over it, and a click on it raises RequestNavigate there.
        internal void OnPointerEnter(InputElement source, PointerEventArgs e) => source.Cursor = new Cursor(StandardCursorType.Hand);

        internal void OnPointerExit(InputElement source, PointerEventArgs e)
        {
            _isPressed = false;
            source.ClearValue(InputElement.CursorProperty);
        }

        internal void OnPointerPressed(InputElement source, PointerPressedEventArgs e)
        {
            _isPressed = e.GetCurrentPoint(source).Properties.IsLeftButtonPressed;
        }

        internal void OnPointerReleased(InputElement source, PointerReleasedEventArgs e)
        {
            if (!_isPressed)
                return;
            _isPressed = false;
            if (NavigateUri is { } uri)
            {
                source.RaiseEvent(new RequestNavigateEventArgs(uri));
                e.Handled = true;
            }
        }
    }
}
