namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// The mark in the text that refers to a footnote by its note id.
    /// </summary>
    public class RichFootnoteReference : RichInline
    {
        /// <summary>
        /// Defines the <see cref="NoteId"/> property.
        /// </summary>
        public static readonly StyledProperty<int> NoteIdProperty =
            AvaloniaProperty.Register<RichFootnoteReference, int>(nameof(NoteId));

        public int NoteId
        {
            get => GetValue(NoteIdProperty);
            set => SetValue(NoteIdProperty, value);
        }

        /// <summary>
        /// The footnote kept aside while this reference is out of every document, so it comes back
        /// when the reference is placed again.
        /// </summary>
        internal Footnote? FootnoteTarget { get; set; }
    }
}
