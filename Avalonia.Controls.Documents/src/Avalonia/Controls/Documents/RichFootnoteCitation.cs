namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// The number at the start of a footnote's own text that cites the note.
    /// </summary>
    public class RichFootnoteCitation : RichInline
    {
        /// <summary>
        /// Defines the <see cref="NoteId"/> property.
        /// </summary>
        public static readonly StyledProperty<int> NoteIdProperty =
            AvaloniaProperty.Register<RichFootnoteCitation, int>(nameof(NoteId));

        public int NoteId
        {
            get => GetValue(NoteIdProperty);
            set => SetValue(NoteIdProperty, value);
        }
    }
}
