using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// An inline of plain text. While the run is placed in a document, its text is the document's
    /// text under its node; before that, the run holds it.
    /// </summary>
    public class RichRun : RichInline
    {
        private string? _text;

        public RichRun()
        {
        }

        public RichRun(string? text)
        {
            _text = text;
        }

        /// <summary>
        /// Gets or sets the text of the run.
        /// </summary>
        [Content]
        public string? Text
        {
            get => Model is { } node && TextDocument is { } document
                ? document.GetText(node.AbsoluteOffset, node.Length)
                : _text;
            set
            {
                if (Model is { } node && TextDocument is { } document)
                    document.ReplaceText(node.AbsoluteOffset, node.Length, (value ?? string.Empty).AsMemory(), node);
                else
                    _text = value;
            }
        }

        internal override int GetTextLength() => _text?.Length ?? 0;

        internal override void MaterializeText(Avalonia.Controls.Documents.TextModel.TextDocument document)
        {
            base.MaterializeText(document);
            if (!string.IsNullOrEmpty(_text) && Model is { Length: 0 })
                ContentStart?.InsertText(_text);
            _text = null;
        }

        internal override void LoadContent() => _text = Text;

        /// <summary>
        /// Raised when the document changes the run's text.
        /// </summary>
        internal event System.EventHandler? TextChanged;

        internal void RaiseTextChanged() => TextChanged?.Invoke(this, System.EventArgs.Empty);
    }
}
