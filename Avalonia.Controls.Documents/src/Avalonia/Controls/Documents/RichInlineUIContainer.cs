using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// An inline that hosts a control among the text.
    /// </summary>
    public class RichInlineUIContainer : RichInline
    {
        /// <summary>
        /// Defines the <see cref="Child"/> property.
        /// </summary>
        public static readonly StyledProperty<Control?> ChildProperty =
            AvaloniaProperty.Register<RichInlineUIContainer, Control?>(nameof(Child));

        public RichInlineUIContainer()
        {
        }

        public RichInlineUIContainer(Control child)
        {
            Child = child;
        }

        [Content]
        public Control? Child
        {
            get => GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }
    }
}
