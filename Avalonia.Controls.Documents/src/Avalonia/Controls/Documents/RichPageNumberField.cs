namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A field that shows the current page number or the page count.
    /// </summary>
    public class RichPageNumberField : RichInline
    {
        /// <summary>
        /// Defines the <see cref="Kind"/> property.
        /// </summary>
        public static readonly StyledProperty<PageNumberFieldKind> KindProperty =
            AvaloniaProperty.Register<RichPageNumberField, PageNumberFieldKind>(nameof(Kind));

        public PageNumberFieldKind Kind
        {
            get => GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
