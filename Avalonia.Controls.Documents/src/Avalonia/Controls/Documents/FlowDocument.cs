using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Collections;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.LogicalTree;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// A document of blocks, with its page bands and footnotes. Its text model, a
    /// <see cref="TextModel.TextDocument"/>, is created on first use; blocks, bands and footnotes added
    /// before that are moved into it then.
    /// </summary>
    public partial class FlowDocument : StyledElement, IDocumentAttachment, IHasLogicalChildren, IChildIndexProvider, IAddChild<Block>
    {
        /// <summary>
        /// Defines the <see cref="PageWidth"/> property.
        /// </summary>
        public static readonly StyledProperty<double> PageWidthProperty =
            AvaloniaProperty.Register<FlowDocument, double>(nameof(PageWidth), double.NaN);

        /// <summary>
        /// Defines the <see cref="PageHeight"/> property.
        /// </summary>
        public static readonly StyledProperty<double> PageHeightProperty =
            AvaloniaProperty.Register<FlowDocument, double>(nameof(PageHeight), double.NaN);

        /// <summary>
        /// Defines the <see cref="PagePadding"/> property.
        /// </summary>
        public static readonly StyledProperty<Thickness> PagePaddingProperty =
            AvaloniaProperty.Register<FlowDocument, Thickness>(nameof(PagePadding));

        /// <summary>
        /// Defines the <see cref="PageBandDistance"/> property.
        /// </summary>
        public static readonly StyledProperty<double> PageBandDistanceProperty =
            AvaloniaProperty.Register<FlowDocument, double>(nameof(PageBandDistance), double.NaN);

        private readonly TextDocumentNodeKind _rootKind;
        private TextDocument? _textDocument;
        private BlockCollection? _blocks;
        private PageBandCollection? _pageBands;
        private FootnoteCollection? _footnotes;
        private (int Start, int Length, int Marker)? _pendingChildChange;

        public FlowDocument() : this(TextDocumentNodeKind.Document)
        {
        }

        protected FlowDocument(TextDocumentNodeKind rootKind)
        {
            _rootKind = rootKind;
        }

        /// <summary>
        /// Wraps an existing text model.
        /// </summary>
        public FlowDocument(TextDocument textDocument)
        {
            _rootKind = textDocument.RootNode.Kind;
            AttachTextDocument(textDocument);
        }

        /// <summary>
        /// Gets the top-level blocks.
        /// </summary>
        [Content]
        public BlockCollection Blocks => _blocks ??= new BlockCollection(this);

        /// <summary>
        /// Gets the headers and footers.
        /// </summary>
        public PageBandCollection PageBands => _pageBands ??= new PageBandCollection(this);

        /// <summary>
        /// Gets the footnotes.
        /// </summary>
        public FootnoteCollection Footnotes => _footnotes ??= new FootnoteCollection(this);

        /// <summary>
        /// Gets the text model, creating it on first use.
        /// </summary>
        public TextDocument TextDocument
        {
            get
            {
                if (_textDocument is null)
                    AttachTextDocument(new TextDocument(_rootKind));
                return _textDocument!;
            }
        }

        /// <summary>
        /// Gets the text model if it has been created.
        /// </summary>
        internal TextDocument? RawTextDocument => _textDocument;

        internal TextDocumentNodeKind RootKind => _rootKind;

        internal bool IsDocumentRootKind => _rootKind == TextDocumentNodeKind.Document;

        /// <summary>
        /// Gets or sets how the footnotes of this document are numbered.
        /// </summary>
        public FootnoteNumberFormat FootnoteNumberFormat
        {
            get => TextDocument.FootnoteNumberFormat;
            set => TextDocument.FootnoteNumberFormat = value;
        }

        /// <summary>
        /// Gets the footnote a reference in this document refers to.
        /// </summary>
        internal Footnote? FindFootnote(RichFootnoteReference reference) => Footnotes.Find(reference.NoteId);

        internal bool IsDocumentNode => _rootKind == TextDocumentNodeKind.Document;

        public TextPointer ContentStart => TextDocument.ContentStart;

        public TextPointer ContentEnd => TextDocument.ContentEnd;

        public double PageWidth
        {
            get => GetValue(PageWidthProperty);
            set => SetValue(PageWidthProperty, value);
        }

        public double PageHeight
        {
            get => GetValue(PageHeightProperty);
            set => SetValue(PageHeightProperty, value);
        }

        public Thickness PagePadding
        {
            get => GetValue(PagePaddingProperty);
            set => SetValue(PagePaddingProperty, value);
        }

        public double PageBandDistance
        {
            get => GetValue(PageBandDistanceProperty);
            set => SetValue(PageBandDistanceProperty, value);
        }

        /// <summary>
        /// While true, edits of the text model record no undo and queue no footnote work.
        /// </summary>
        internal bool IsFrozen
        {
            get => _textDocument?.IsFrozen ?? false;
            set
            {
                if (_textDocument is not null)
                    _textDocument.IsFrozen = value;
            }
        }

        bool IDocumentAttachment.IsAttachedToDocument => _textDocument is not null;

        TextDocument IDocumentAttachment.TextDocument => _textDocument!;

        TextNode IDocumentAttachment.Caret => _textDocument?.RootNode!;

        IAvaloniaList<ILogical> IHasLogicalChildren.LogicalChildren => LogicalChildren;

        public event EventHandler<ChildIndexChangedEventArgs>? ChildIndexChanged;

        public event EventHandler? PageBandsChanged;

        public event EventHandler? FootnotesChanged;

        /// <summary>
        /// Raised when something shown changes that the text model does not report.
        /// </summary>
        internal event EventHandler? RenderingChanged;

        void IAddChild<Block>.AddChild(Block child) => Blocks.Add(child);

        int IChildIndexProvider.GetChildIndex(ILogical child) => child is Block block ? Blocks.IndexOf(block) : -1;

        bool IChildIndexProvider.TryGetTotalCount(out int count)
        {
            count = Blocks.Count;
            return true;
        }

        /// <summary>
        /// Takes the change of top-level children recorded since the last call, if any.
        /// </summary>
        internal (int Start, int Length, int Marker)? e()
        {
            var change = _pendingChildChange;
            _pendingChildChange = null;
            return change;
        }

        /// <summary>
        /// Reports that <paramref name="removed"/> top-level children at <paramref name="start"/> were
        /// replaced by <paramref name="added"/> others.
        /// </summary>
        internal void NotifyChildRangeChanged(int start, int removed, int added)
        {
            _pendingChildChange = (start, removed, added);
            ChildIndexChanged?.Invoke(this, ChildIndexChangedEventArgs.ChildIndexesReset);
        }

        /// <summary>
        /// Reports that the top-level children changed in a way not recorded as a range.
        /// </summary>
        internal void NotifyChildrenChanged()
        {
            _pendingChildChange = null;
            ChildIndexChanged?.Invoke(this, ChildIndexChangedEventArgs.ChildIndexesReset);
        }

        internal void RaisePageBandsChanged() => PageBandsChanged?.Invoke(this, EventArgs.Empty);

        internal void RaiseFootnotesChanged() => FootnotesChanged?.Invoke(this, EventArgs.Empty);

        internal void NotifyRenderingChanged() => RenderingChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Clears every section slot of this document that still shows a band being removed.
        /// </summary>
        internal void ApplyPageBand(PageBand band)
        {
            foreach (var block in Blocks)
            {
                if (block is Section section)
                    section.RemovePageBand(band);
            }
        }

        /// <summary>
        /// Gives a footnote kept aside back to this document for a reference placed again.
        /// </summary>
        internal void AttachFootnote(RichFootnoteReference reference, Footnote footnote)
        {
            var note = footnote.GetOrCreateNote();
            if (note.NoteId == 0 || TextDocument.Footnotes.Find(note.NoteId) is { } other && other != note)
                footnote.NoteId = TextDocument.Footnotes.NextNoteId();
            if (!Footnotes.Contains(footnote))
                Footnotes.Add(footnote);
            reference.NoteId = footnote.NoteId;
        }

        /// <summary>
        /// Creates an empty footnote for a reference that has none.
        /// </summary>
        internal void CreateFootnote(RichFootnoteReference reference)
        {
            var footnote = new Footnote { NoteId = TextDocument.Footnotes.NextNoteId() };
            footnote.Blocks.Add(new Paragraph());
            Footnotes.Add(footnote);
            reference.NoteId = footnote.NoteId;
        }

        public DocumentSnapshot CreateSnapshot() => TextDocument.CreateSnapshot();

        /// <summary>
        /// Reads a document with the given serializer.
        /// </summary>
        public static FlowDocument Load(Stream stream, IDocumentSerializer serializer)
        {
            ArgumentNullException.ThrowIfNull(serializer);
            return new FlowDocument(TextDocument.FromSnapshot(serializer.Deserialize(stream)));
        }

        public static async Task<FlowDocument> LoadAsync(Stream stream, IDocumentSerializer serializer,
            CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(serializer);
            var snapshot = await serializer.DeserializeAsync(stream, cancellationToken).ConfigureAwait(true);
            return new FlowDocument(TextDocument.FromSnapshot(snapshot));
        }

        /// <summary>
        /// Writes the document with the given serializer.
        /// </summary>
        public void Save(Stream stream, IDocumentSerializer serializer)
        {
            ArgumentNullException.ThrowIfNull(serializer);
            serializer.Serialize(CreateSnapshot(), stream);
        }

        public Task SaveAsync(Stream stream, IDocumentSerializer serializer, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(serializer);
            return serializer.SerializeAsync(CreateSnapshot(), stream, cancellationToken);
        }

        /// <summary>
        /// Makes <paramref name="textDocument"/> this document's text model and moves into it what was
        /// added before.
        /// </summary>
        private protected void AttachTextDocument(TextDocument textDocument)
        {
            _textDocument = textDocument;
            textDocument.OwnerFlowDocument = this;
            textDocument.RootNode.SetOwner(this);
            textDocument.PageBandsChanged += (_, _) => RaisePageBandsChanged();
            textDocument.FootnotesChanged += (_, _) => RaiseFootnotesChanged();
            _blocks?.SyncToDocument();
            _pageBands?.AttachPendingPageBands(textDocument);
            _footnotes?.AttachPendingFootnotes(textDocument);
            OnTextDocumentAttached(textDocument);
        }

        private protected virtual void OnTextDocumentAttached(TextDocument textDocument)
        {
        }
    }
}
