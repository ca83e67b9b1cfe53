using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Base of the inline elements of a <see cref="Paragraph"/>.
    /// </summary>
    public abstract class RichInline : RichTextElement
    {
        /// <summary>
        /// Defines the <see cref="TextDecorations"/> property.
        /// </summary>
        public static readonly StyledProperty<TextDecorationCollection?> TextDecorationsProperty =
            AvaloniaProperty.Register<RichInline, TextDecorationCollection?>(nameof(TextDecorations), inherits: true);

        /// <summary>
        /// Defines the <see cref="BaselineAlignment"/> property.
        /// </summary>
        public static readonly StyledProperty<BaselineAlignment> BaselineAlignmentProperty =
            AvaloniaProperty.Register<RichInline, BaselineAlignment>(nameof(BaselineAlignment), BaselineAlignment.Baseline, inherits: true);

        /// <summary>
        /// Defines the <see cref="UnderlineStyle"/> property.
        /// </summary>
        public static readonly StyledProperty<UnderlineStyle> UnderlineStyleProperty =
            AvaloniaProperty.Register<RichInline, UnderlineStyle>(nameof(UnderlineStyle), inherits: true);

        public TextDecorationCollection? TextDecorations
        {
            get => GetValue(TextDecorationsProperty);
            set => SetValue(TextDecorationsProperty, value);
        }

        public BaselineAlignment BaselineAlignment
        {
            get => GetValue(BaselineAlignmentProperty);
            set => SetValue(BaselineAlignmentProperty, value);
        }

        public UnderlineStyle UnderlineStyle
        {
            get => GetValue(UnderlineStyleProperty);
            set => SetValue(UnderlineStyleProperty, value);
        }
    }
}
