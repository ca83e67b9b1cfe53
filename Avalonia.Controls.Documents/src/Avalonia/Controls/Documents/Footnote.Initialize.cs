namespace Avalonia.Controls.Documents
{
    public partial class Footnote
    {
        /// <summary>
        /// Reports the footnote's changes of identity to the document that lists it.
        /// </summary>
        private void InitializeFootnote()
        {
            PropertyChanged += (_, e) =>
            {
                if (e.Property == NoteIdProperty && Owner is { } owner)
                    owner.RaiseFootnotesChanged();
            };
        }
    }
}
