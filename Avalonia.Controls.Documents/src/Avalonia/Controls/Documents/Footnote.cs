using System;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Represents inline footnote text.
    /// </summary>
    /// <remarks>
    /// Parent is <see cref="FlowDocument"/>.
    /// </remarks>
    public partial class Footnote : FlowDocument
    {
        /// <summary>
        /// Defines the <see cref="NoteId"/> property.
        /// </summary>
        public static readonly StyledProperty<int> NoteIdProperty =
            AvaloniaProperty.Register<Footnote, int>(nameof(NoteId));

        /// <summary>
        /// Defines the <see cref="Label"/> property.
        /// </summary>
        public static readonly StyledProperty<string?> LabelProperty =
            AvaloniaProperty.Register<Footnote, string?>(nameof(Label));

        /// <summary>
        /// The linked text-model note; NoteId and Label are mirrored between it and this element in
        /// both directions.
        /// </summary>
        private TextFootnote? _note;
        /// <summary>
        /// Guards the two-way sync so a change pushed to the note does not echo back through
        /// OnNoteChanged, and the reverse.
        /// </summary>
        private bool _suppressSync;

        /// <summary>
        /// Initializes a new instance of the <see cref="Footnote"/> class.
        /// </summary>
        public Footnote() : base(TextDocumentNodeKind.Footnote)
        {
            InitializeFootnote();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Footnote"/> class.
        /// </summary>
        /// <param name="textDocument">The owning document.</param>
        public Footnote(TextDocument textDocument) : base(textDocument ?? throw new ArgumentNullException(nameof(textDocument)))
        {
            // The note is created from the current NoteId and Label, which are still the property
            // defaults here.
            LinkNote(new TextFootnote(textDocument, NoteId, Label));
            InitializeFootnote();
        }

        internal Footnote(TextFootnote note) : base(note.Document)
        {
            LinkNote(note);
            // A note wrapped from the text model is the source of truth, so its values are copied
            // onto the properties before initialization.
            SyncFromNote();
            InitializeFootnote();
        }

        /// <summary>
        /// Gets inline footnote content object.
        /// </summary>
        public TextFootnote Note => _note!;

        /// <summary>
        /// Gets or sets the note identifier.
        /// </summary>
        public int NoteId
        {
            get => GetValue(NoteIdProperty);
            set => SetValue(NoteIdProperty, value);
        }

        /// <summary>
        /// Gets or sets the note label override.
        /// </summary>
        public string? Label
        {
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Gets the footnote container that owns this footnote content.
        /// </summary>
        public FlowDocument? Owner => _note?.Owner?.OwnerFlowDocument ?? Parent as FlowDocument;

        internal bool IsAttached => _note?.Owner is not null || Parent is FlowDocument;

        /// <summary>
        /// True when this footnote is directly parented by the document, or when its note is owned
        /// by that document's text model.
        /// </summary>
        internal bool InitializeFootnote(FlowDocument document)
        {
            if (!ReferenceEquals(Parent, document))
            {
                return _note?.Owner is not null && ReferenceEquals(_note.Owner, document.RawTextDocument);
            }

            return true;
        }

        /// <summary>
        /// Creates the note lazily for footnotes built with the parameterless constructor; an
        /// existing note is reused.
        /// </summary>
        internal TextFootnote GetOrCreateNote()
        {
            var document = TextDocument;

            if (_note is null)
            {
                LinkNote(new TextFootnote(document, NoteId, Label));
            }

            return _note!;
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Only NoteId and Label are synced, and never while a sync is already running.
            if (_suppressSync || (change.Property != NoteIdProperty && change.Property != LabelProperty))
            {
                return;
            }

            if (_note is not null)
            {
                _suppressSync = true;
                try
                {
                    _note.NoteId = NoteId;
                    _note.Label = Label;
                }
                finally
                {
                    _suppressSync = false;
                }
            }

            // A note without an owner has no text model to report the change, so the parent flow
            // document is told to re-render directly.
            if (_note?.Owner is null)
            {
                (Parent as FlowDocument)?.NotifyRenderingChanged();
            }
        }

        private void LinkNote(TextFootnote note)
        {
            _note = note;
            note.Tag = this;
            // The handler is attached in LinkNote, and nothing shown ever detaches it.
            note.Changed += OnNoteChanged;
        }

        private void OnNoteChanged(object? sender, EventArgs e)
        {
            if (!_suppressSync)
            {
                SyncFromNote();
            }
        }

        private void SyncFromNote()
        {
            _suppressSync = true;
            // IsFrozen is set around the copy, and it and the guard are restored in finally even
            // if setting a value throws.
            IsFrozen = true;
            try
            {
                SetCurrentValue(NoteIdProperty, _note!.NoteId);
                SetCurrentValue(LabelProperty, _note.Label);
            }
            finally
            {
                IsFrozen = false;
                _suppressSync = false;
            }
        }
    }
}
