using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Defines a paragraph within a <see cref="FlowDocument"/>.
    /// </summary>
    public class Paragraph : Block, IAddChild<RichInline>, IAddChild<Control>, IAddChild<string>
    {
        /// <summary>
        /// Defines the <see cref="TextDecorations"/> property.
        /// </summary>
        public static readonly StyledProperty<TextDecorationCollection?> TextDecorationsProperty =
            RichInline.TextDecorationsProperty.AddOwner<Paragraph>();

        /// <summary>
        /// Defines the <see cref="WidowControl"/> property.
        /// </summary>
        public static readonly StyledProperty<bool> WidowControlProperty =
            AvaloniaProperty.Register<Paragraph, bool>(nameof(WidowControl), defaultValue: true);

        /// <summary>
        /// WidowControl is flagged Dirty in the property value store.
        /// </summary>
        static Paragraph()
        {
            PropertyValueStore.Set(WidowControlProperty, AttachmentFlags.Dirty);
        }

        private RichInlineCollection? _inlines;

        public Paragraph()
        {
        }

        /// <summary>
        /// Convenience constructor that runs the default constructor first, then adds the single
        /// inline.
        /// </summary>
        public Paragraph(RichInline inline) : this()
        {
            Inlines.Add(inline);
        }

        /// <summary>
        /// Gets a collection of child elements for the <see cref="Paragraph"/> container.
        /// </summary>
        public RichInlineCollection Inlines => _inlines ??= new RichInlineCollection(this);

        /// <summary>
        /// Gets or sets a collection of <see cref="TextDecorations"/> to apply to the text in a <see cref="Paragraph"/>.
        /// </summary>
        public TextDecorationCollection? TextDecorations
        {
            get => GetValue(TextDecorationsProperty);
            set => SetValue(TextDecorationsProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to prevent widows in the
        /// content of a <see cref="Paragraph"/> element.
        /// </summary>
        public bool WidowControl
        {
            get => GetValue(WidowControlProperty);
            set => SetValue(WidowControlProperty, value);
        }

        void IAddChild<RichInline>.AddChild(RichInline inline)
        {
            Inlines.Add(inline);
        }

        /// <summary>
        /// Controls are wrapped in RichInlineUIContainer so they sit among the text inlines.
        /// </summary>
        void IAddChild<Control>.AddChild(Control control)
        {
            Inlines.Add(new RichInlineUIContainer(control));
        }

        /// <summary>
        /// Plain text from markup becomes a RichRun.
        /// </summary>
        void IAddChild<string>.AddChild(string text)
        {
            Inlines.Add(new RichRun(text));
        }

        /// <summary>
        /// A paragraph whose inlines were never created has length 0.
        /// </summary>
        internal override int GetTextLength() => _inlines?.GetTotalLength() ?? 0;

        protected override void MaterializePendingChildren()
        {
            Inlines.SyncToDocument();
        }
    }
}
