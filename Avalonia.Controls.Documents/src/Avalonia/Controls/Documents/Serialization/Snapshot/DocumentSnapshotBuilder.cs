using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// Builds immutable snapshots from draft content.
/// </summary>
public sealed class DocumentSnapshotBuilder
{
    /// <summary>
    /// The size of each text segment copied out of the pooled arena in Build.
    /// </summary>
    private const int CopyChunkSize = 8192;

    /// <summary>
    /// U+FFFC holds one character position for each inline object that has no text of its own.
    /// </summary>
    private const string ObjectReplacementCharacter = "\uFFFC";

    private readonly SnapshotNodeBuilder _root;
    private SnapshotNodeBuilder? _current;
    private BlockFormatting _pendingParagraphFormatting;
    private bool _hasPendingParagraphFormatting;
    private TextElementFormatting _pendingParagraphTextElementFormatting;
    private bool _hasPendingParagraphTextElementFormatting;
    private object? _pendingParagraphMetadata;
    private bool _pendingPageBreakBefore;
    private SnapshotNodeBuilder? _currentList;
    private SnapshotNodeBuilder? _currentListItem;
    private SnapshotNodeBuilder? _activeSectionFrame;
    private SnapshotNodeBuilder? _currentTable;
    private SnapshotNodeBuilder? _currentTableRowGroup;
    private SnapshotNodeBuilder? _currentRowGroup;
    private SnapshotNodeBuilder? _currentCell;
    private DocumentFormatting _documentFormatting;
    private object? _snapshotMetadata;
    private List<PageBandSnapshot>? _pageBands;
    private List<FootnoteSnapshot>? _footnotes;

    /// <summary>
    /// Defers cell creation so the editor can assemble the row group and row hierarchy in <see cref="EndTable"/>.
    /// </summary>
    private bool _deferredTableCellsMode;

    /// <summary>
    /// Stores deferred cells grouped by row, preserving insertion order so the final hierarchy can be rebuilt.
    /// </summary>
    private List<(SnapshotNodeBuilder Row, List<SnapshotNodeBuilder> Cells)>? _deferredTableRows;

    /// <summary>
    /// Tracks the current row's cell list while deferred mode is active.
    /// </summary>
    private List<SnapshotNodeBuilder>? _deferredTableCurrentRowCells;

    /// <summary>
    /// Tracks deferred cells that are omitted when the table is assembled.
    /// </summary>
    private readonly HashSet<(int RowIndex, int CellIndex)> _deferredTableRemovedCells = new();

    /// <summary>
    /// Stores a deferred import buffer so the builder can copy once into the final arena.
    /// </summary>
    private ReadOnlyMemory<char>? _deferredText;

    /// <summary>
    /// Holds the current text arena while the builder is still copying imports incrementally.
    /// </summary>
    private char[] _text = [];

    /// <summary>
    /// Tracks the number of populated characters in the current arena.
    /// </summary>
    private int _textLength;

    /// <summary>
    /// Tracks whether bulk import mode has already been configured.
    /// </summary>
    private bool _bulkTextConfigured;

    /// <summary>
    /// Tracks the exclusive end offset of the last bulk-imported paragraph range so the next
    /// one's offset can be validated for contiguity.
    /// </summary>
    private int _bulkTextRangeEnd;

    /// <summary>
    /// Tracks the open list state.
    /// </summary>
    private readonly Stack<ListContext> _listStack = new();

    /// <summary>
    /// Tracks nested container roots waiting to be restored when the nested container closes.
    /// </summary>
    private readonly Stack<ContainerFrame> _containerStack = new();

    private sealed class SnapshotNodeBuilder
    {
        private readonly TextDocumentNodeKind _kind;
        private readonly int _startOffset;
        private BlockFormatting _formatting = BlockFormatting.Default;
        private TextElementFormatting _textElementFormatting;
        private ListFormatting _listFormatting = ListFormatting.Default;
        private TableFormatting _tableFormatting = TableFormatting.Default;
        private SnapshotNode[] _children = Array.Empty<SnapshotNode>();
        private int _childCount;

        public SnapshotNodeBuilder(TextDocumentNodeKind kind, int startOffset)
        {
            _kind = kind;
            _startOffset = startOffset;
        }

        public TextDocumentNodeKind Kind => _kind;

        public int Start => _startOffset;

        public BlockFormatting BlockFormatting
        {
            get => _formatting;
            set => _formatting = value;
        }

        public TextElementFormatting TextElementFormatting
        {
            get => _textElementFormatting;
            set => _textElementFormatting = value;
        }

        public ListFormatting ListFormatting
        {
            get => _listFormatting;
            set => _listFormatting = value;
        }

        public TableFormatting TableFormatting
        {
            get => _tableFormatting;
            set => _tableFormatting = value;
        }

        /// <summary>
        /// Gets or sets the page setup recorded for a <see cref="TextDocumentNodeKind.Section"/>
        /// frame. Ignored for every other node kind.
        /// </summary>
        public SectionPageSetup SectionPageSetup { get; set; } = SectionPageSetup.Default;

        /// <summary>
        /// Gets or sets the page band references recorded for a
        /// <see cref="TextDocumentNodeKind.Section"/> frame. Ignored for every other node kind.
        /// </summary>
        public PageBandReferences? PageBandReferences { get; set; }

        public object? FormatMetadata { get; set; }

        public object? CustomData { get; set; }

        public int ChildCount => _childCount;

        /// <summary>
        /// This only grows the array and never shrinks it. The child count is unchanged.
        /// </summary>
        public void EnsureChildCapacity(int capacity)
        {
            if (capacity > _children.Length)
            {
                Array.Resize(ref _children, capacity);
            }
        }

        public void AddChild(SnapshotNode node)
        {
            if (_childCount == _children.Length)
            {
                // The child array grows 0, 4, 8, 16, and so on.
                var newCapacity = _childCount == 0 ? 4 : _childCount * 2;
                Array.Resize(ref _children, newCapacity);
            }

            _children[_childCount++] = node;
        }

        /// <summary>
        /// A node's length is the sum of its children's lengths, and its start is the offset
        /// recorded when the builder was created. A node with no children has length 0 and uses the
        /// shared empty child list.
        /// </summary>
        public SnapshotNode Build2()
        {
            var children = _childCount == 0 ? SnapshotNode.EmptyChildren : new SnapshotNodeChildren(_children, _childCount);

            var length = 0;
            for (var index = 0; index < _childCount; index++)
            {
                length += _children[index].Length;
            }

            // List, table and section builders carry extra formatting, and each becomes its own
            // node type. Every other kind becomes a plain block node.
            SnapshotNode node = _kind == TextDocumentNodeKind.List
                ? new ListSnapshotNode(_startOffset, length, _formatting, _listFormatting, children, _textElementFormatting)
                : _kind == TextDocumentNodeKind.Table
                ? new TableSnapshotNode(_startOffset, length, _formatting, _tableFormatting, children, _textElementFormatting)
                : _kind == TextDocumentNodeKind.Section
                ? new SectionSnapshotNode(_startOffset, length, _formatting, SectionPageSetup, children, _textElementFormatting, PageBandReferences ?? default)
                : new BlockSnapshotNode(_kind, _startOffset, length, _formatting, children, _textElementFormatting);
            if (FormatMetadata is not null)
            {
                node.FormatMetadata = FormatMetadata;
            }

            if (CustomData is not null)
            {
                node.CustomData = CustomData;
            }

            return node;
        }
    }

    /// <summary>
    /// Stores the list state that must be restored when a nested list is closed.
    /// </summary>
    private readonly record struct ListContext(SnapshotNodeBuilder List, SnapshotNodeBuilder? Parent, SnapshotNodeBuilder? ParentListItem);

    /// <summary>
    /// Stores the structural state that must be restored when a nested container closes.
    /// </summary>
    private readonly record struct ContainerFrame(SnapshotNodeBuilder? Container, SnapshotNodeBuilder? ListItem, SnapshotNodeBuilder? Cell, SnapshotNodeBuilder? List);

    private DocumentSnapshotBuilder(TextDocumentNodeKind rootKind)
    {
        _root = new SnapshotNodeBuilder(rootKind, startOffset: 0);
    }

    /// <summary>
    /// Creates a new snapshot builder with a document root.
    /// </summary>
    public static DocumentSnapshotBuilder Create()
    {
        return new DocumentSnapshotBuilder(TextDocumentNodeKind.Document);
    }

    /// <summary>
    /// Creates a new snapshot builder with the specified root node kind.
    /// </summary>
    /// <param name="rootKind">The root node kind to use for the generated snapshot.</param>
    public static DocumentSnapshotBuilder Create(TextDocumentNodeKind rootKind)
    {
        // Only root kinds are accepted, because the root builder starts at offset 0 and owns the
        // whole arena.
        if (!rootKind.IsRoot)
        {
            throw new ArgumentException("The kind must be a root kind.", nameof(rootKind));
        }

        return new DocumentSnapshotBuilder(rootKind);
    }

    /// <summary>
    /// Starts a new paragraph and adds plain text to it.
    /// </summary>
    public DocumentSnapshotBuilder AddParagraph(string text)
    {
        AddParagraph();
        AddText(text);
        return this;
    }

    /// <summary>
    /// Starts a new paragraph and copies plain text into the builder's internal buffer.
    /// </summary>
    public DocumentSnapshotBuilder AddParagraph(ReadOnlyMemory<char> text)
    {
        EndCurrentParagraph();

        // Pending formatting and metadata are applied to the new paragraph and then cleared, so
        // each pending value reaches exactly one paragraph.
        _current = new SnapshotNodeBuilder(TextDocumentNodeKind.Paragraph, _textLength);
        if (_hasPendingParagraphFormatting)
        {
            _current.BlockFormatting = _pendingParagraphFormatting;
            _hasPendingParagraphFormatting = false;
        }

        if (_hasPendingParagraphTextElementFormatting)
        {
            _current.TextElementFormatting = _pendingParagraphTextElementFormatting;
            _hasPendingParagraphTextElementFormatting = false;
        }

        if (_pendingParagraphMetadata is not null)
        {
            _current.FormatMetadata = _pendingParagraphMetadata;
            _pendingParagraphMetadata = null;
        }

        // Empty text makes a paragraph with no run. This overload copies the text, so the caller
        // can reuse its buffer.
        if (text.Length > 0)
        {
            var textStart = _textLength;
            AppendTextToArena(text);

            var run = new RunSnapshotNode(textStart, text.Length, InlineFormatting.Default);
            _current.AddChild(run);
        }
        return this;
    }

    /// <summary>
    /// Starts a new empty paragraph.
    /// </summary>
    public DocumentSnapshotBuilder AddParagraph()
    {
        return AddParagraph(TextDocumentNodeKind.Paragraph);
    }

    /// <summary>
    /// Starts a new paragraph of the given kind.
    /// </summary>
    /// <param name="kind">The paragraph kind to create.</param>
    public DocumentSnapshotBuilder AddParagraph(TextDocumentNodeKind kind)
    {
        EndCurrentParagraph();
        _current = new SnapshotNodeBuilder(kind, _textLength);
        if (_hasPendingParagraphFormatting)
        {
            _current.BlockFormatting = _pendingParagraphFormatting;
            _hasPendingParagraphFormatting = false;
        }

        if (_hasPendingParagraphTextElementFormatting)
        {
            _current.TextElementFormatting = _pendingParagraphTextElementFormatting;
            _hasPendingParagraphTextElementFormatting = false;
        }

        if (_pendingParagraphMetadata is not null)
        {
            _current.FormatMetadata = _pendingParagraphMetadata;
            _pendingParagraphMetadata = null;
        }

        return this;
    }

    /// <summary>
    /// Sets custom data on the current paragraph frame.
    /// </summary>
    public DocumentSnapshotBuilder SetParagraphCustomData(object? data)
    {
        if (_current is not null)
        {
            _current.CustomData = data;
        }

        return this;
    }

    /// <summary>
    /// Configures the builder to copy a prebuilt text buffer as part of the streaming build pipeline.
    /// </summary>
    /// <remarks>
    /// Once configured, call <see cref="AddParagraphRange"/> in the same order as the text ranges.
    /// </remarks>
    public DocumentSnapshotBuilder SetBulkText(ReadOnlyMemory<char> text)
    {
        // Bulk text must cover offset 0 of the arena, so it cannot follow text that has already
        // been appended.
        if (_textLength != 0)
        {
            throw new InvalidOperationException("SetBulkText must be called before any text has been added.");
        }

        // With an empty buffer, nothing is deferred and the length stays 0. Bulk mode is still
        // marked as configured.
        if (text.Length > 0)
        {
            _deferredText = text;
            _textLength = text.Length;
        }

        _bulkTextConfigured = true;
        return this;
    }

    /// <summary>
    /// Reserves child capacity on the root node.
    /// </summary>
    public DocumentSnapshotBuilder SetRootCapacity(int estimatedCapacity)
    {
        _root.EnsureChildCapacity(estimatedCapacity);
        return this;
    }

    /// <summary>
    /// Starts a new paragraph whose text spans the imported range in the attached text buffer.
    /// </summary>
    /// <remarks>
    /// The range must begin exactly where the previously imported paragraph range ended (with
    /// any line-break characters included in the preceding paragraph's range), so that the
    /// resulting arena is contiguous without inserting extra whitespace.
    /// </remarks>
    public DocumentSnapshotBuilder AddParagraphRange(int offset, int length)
    {
        if (!_bulkTextConfigured)
        {
            throw new InvalidOperationException("SetBulkText must be called before AddParagraphRange.");
        }

        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(offset));
        }

        if (length < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        // Ranges must tile the bulk buffer in order with no gaps or overlaps. Example: after (0,
        // 5), the next call must pass offset 5. Line-break characters belong to the paragraph
        // before them.
        if (offset != _bulkTextRangeEnd)
        {
            throw new ArgumentException(
                $"Paragraph ranges must be contiguous. Expected offset {_bulkTextRangeEnd}, got {offset}. " +
                "Include any line-break characters in the preceding paragraph's range.",
                nameof(offset));
        }

        // The end is recorded before the paragraph is created. A zero-length range still keeps the
        // next expected offset unchanged.
        _bulkTextRangeEnd = offset + length;

        EndCurrentParagraph();
        // The paragraph starts at the range offset, not at _textLength. Bulk mode sets _textLength
        // to the whole buffer length up front.
        _current = new SnapshotNodeBuilder(TextDocumentNodeKind.Paragraph, offset);

        if (_hasPendingParagraphFormatting || _hasPendingParagraphTextElementFormatting || _pendingParagraphMetadata is not null)
        {
            if (_hasPendingParagraphFormatting)
            {
                _current.BlockFormatting = _pendingParagraphFormatting;
                _hasPendingParagraphFormatting = false;
            }

            if (_hasPendingParagraphTextElementFormatting)
            {
                _current.TextElementFormatting = _pendingParagraphTextElementFormatting;
                _hasPendingParagraphTextElementFormatting = false;
            }

            if (_pendingParagraphMetadata is not null)
            {
                _current.FormatMetadata = _pendingParagraphMetadata;
                _pendingParagraphMetadata = null;
            }
        }

        if (length > 0)
        {
            var run = new RunSnapshotNode(offset, length, InlineFormatting.Default);
            _current.AddChild(run);
        }

        return this;
    }

    /// <summary>
    /// Starts a new paragraph and appends the supplied inline fragments.
    /// </summary>
    /// <remarks>
    /// Inline fragment text is copied into the backing builder, so callers can
    /// reuse temporary text buffers safely.
    /// </remarks>
    public DocumentSnapshotBuilder AddParagraph(params InlineDraft[] inlines)
    {
        AddParagraph();

        foreach (var inline in inlines)
        {
            AddInline(inline);
        }

        return this;
    }

    /// <summary>
    /// Appends a formatted run to the last opened paragraph, inside the given layers of inline
    /// formatting (outermost first). The text is copied into the backing builder.
    /// </summary>
    public DocumentSnapshotBuilder AddRun(
        ReadOnlyMemory<char> text,
        InlineFormatting formatting,
        TextElementFormatting elementFormatting = default,
        ReadOnlySpan<InlineWrapper> wrappers = default,
        object? metadata = null)
    {
        if (wrappers.IsEmpty)
        {
            EnsureParagraph();
            var start = _textLength;
            AppendTextToArena(text);
            var run = new RunSnapshotNode(start, text.Length, formatting, elementFormatting);
            if (metadata is not null)
            {
                run.FormatMetadata = metadata;
            }

            _current!.AddChild(run);
            return this;
        }

        InlineDraft inline = new RunInlineDraft(text.ToString(), formatting, elementFormatting) { FormatMetadata = metadata };
        for (var index = wrappers.Length - 1; index >= 0; index--)
        {
            var layer = wrappers[index].CreateDraft();
            layer.Inlines.Add(inline);
            inline = layer;
        }

        return AddInline(inline);
    }

    public DocumentSnapshotBuilder AddRun(string text, InlineFormatting formatting, TextElementFormatting elementFormatting = default) =>
        AddRun(text.AsMemory(), formatting, elementFormatting);

    /// <summary>
    /// Adds plain text to the last opened paragraph.
    /// </summary>
    public DocumentSnapshotBuilder AddText(string text)
    {
        return AddText(text.AsMemory());
    }

    /// <summary>
    /// Copies plain text into the backing builder and appends it to the last opened paragraph.
    /// </summary>
    public DocumentSnapshotBuilder AddText(ReadOnlyMemory<char> text)
    {
        if (text.Length == 0)
        {
            return this;
        }

        EnsureParagraph();

        var start = _textLength;
        AppendTextToArena(text);

        _current!.AddChild(new RunSnapshotNode(start, text.Length, InlineFormatting.Default));
        return this;
    }

    /// <summary>
    /// Inserts a page break, forcing subsequent paragraphs onto a new page.
    /// </summary>
    public DocumentSnapshotBuilder AddPageBreak()
    {
        // A break in the middle of a paragraph splits it in two. The part already written is
        // closed, and a continuation paragraph with the same kind, formatting and metadata takes
        // the break when it ends. If the paragraph is empty or absent, only the flag is set.
        if (_current is not null && _current.ChildCount > 0)
        {
            var kind = _current.Kind;
            var fmt = _current.BlockFormatting;
            var textFmt = _current.TextElementFormatting;
            var meta = _current.FormatMetadata;
            EndCurrentParagraph();
            _current = new SnapshotNodeBuilder(kind, _textLength)
            {
                BlockFormatting = fmt,
                TextElementFormatting = textFmt,
                FormatMetadata = meta
            };
        }

        _pendingPageBreakBefore = true;
        return this;
    }

    /// <summary>
    /// Adds a bold span with plain text.
    /// </summary>
    public DocumentSnapshotBuilder AddBold(string text)
    {
        var bold = new BoldInlineDraft();
        bold.Inlines.Add(new RunInlineDraft(text));
        return AddInline(bold);
    }

    /// <summary>
    /// Adds an italic span with plain text.
    /// </summary>
    public DocumentSnapshotBuilder AddItalic(string text)
    {
        var italic = new ItalicInlineDraft();
        italic.Inlines.Add(new RunInlineDraft(text));
        return AddInline(italic);
    }

    /// <summary>
    /// Adds an underlined span with plain text.
    /// </summary>
    public DocumentSnapshotBuilder AddUnderline(string text)
    {
        var underline = new UnderlineInlineDraft();
        underline.Inlines.Add(new RunInlineDraft(text));
        return AddInline(underline);
    }

    /// <summary>
    /// Adds a hyperlink with optional navigation target.
    /// </summary>
    public DocumentSnapshotBuilder AddHyperlink(string text, string? navigateUri = null)
    {
        var link = new HyperlinkInlineDraft(navigateUri);
        link.Inlines.Add(new RunInlineDraft(text));
        return AddInline(link);
    }

    /// <summary>
    /// Adds an image inline draft carrying raw image data.
    /// </summary>
    public DocumentSnapshotBuilder AddImage(
        ReadOnlyMemory<byte> imageData,
        string mimeType,
        double width = double.NaN,
        double height = double.NaN,
        string? altText = null)
        => AddInline(new ImageInlineDraft(
            imageData,
            mimeType,
            width,
            height,
            altText));

    /// <summary>
    /// Adds an image inline draft that references an image source URI.
    /// </summary>
    public DocumentSnapshotBuilder AddImageReference(
        string sourceUri,
        string? mimeType = null,
        double width = double.NaN,
        double height = double.NaN,
        string? altText = null)
    {
        var draft = new ImageInlineDraft(
            ReadOnlyMemory<byte>.Empty,
            mimeType ?? "application/octet-stream",
            width,
            height,
            altText)
        {
            SourceUri = sourceUri ?? throw new ArgumentNullException(nameof(sourceUri))
        };
        return AddInline(draft);
    }

    /// <summary>
    /// Adds a page-number or page-count field inline draft.
    /// </summary>
    public DocumentSnapshotBuilder AddPageNumberField(PageNumberFieldKind fieldKind)
        => AddInline(new PageNumberFieldInlineDraft(fieldKind));

    /// <summary>
    /// Adds a footnote reference marker inline draft.
    /// </summary>
    public DocumentSnapshotBuilder AddFootnoteReference(int noteId)
        => AddInline(new FootnoteReferenceInlineDraft(noteId));

    /// <summary>
    /// Adds a footnote citation inline draft.
    /// </summary>
    public DocumentSnapshotBuilder AddFootnoteCitation(int noteId)
        => AddInline(new FootnoteCitationInlineDraft(noteId));

    /// <summary>
    /// Appends any inline draft to the current paragraph.
    /// </summary>
    public DocumentSnapshotBuilder AddInline(InlineDraft inline)
    {
        EnsureParagraph();
        _current!.AddChild(CreateInlineSnapshotNode(inline));

        return this;
    }

    /// <summary>
    /// Applies paragraph formatting to the current paragraph.
    /// </summary>
    public DocumentSnapshotBuilder SetParagraphFormatting(BlockFormatting formatting)
    {
        // With no paragraph open, the value waits for the next paragraph that is created.
        if (_current is not null)
        {
            _current.BlockFormatting = formatting;
        }
        else
        {
            _pendingParagraphFormatting = formatting;
            _hasPendingParagraphFormatting = true;
        }

        return this;
    }

    /// <summary>
    /// Applies block text element formatting to the current paragraph.
    /// </summary>
    public DocumentSnapshotBuilder SetParagraphTextElementFormatting(TextElementFormatting formatting)
    {
        if (_current is not null)
        {
            _current.TextElementFormatting = formatting;
        }
        else
        {
            _pendingParagraphTextElementFormatting = formatting;
            _hasPendingParagraphTextElementFormatting = true;
        }

        return this;
    }

    /// <summary>
    /// Applies pending text element formatting to the next paragraph.
    /// </summary>
    /// <remarks>
    /// Pending values are consumed by the next paragraph that is created.
    /// Once applied, the value is removed from the pending state.
    /// </remarks>
    public DocumentSnapshotBuilder SetPendingParagraphTextElementFormatting(TextElementFormatting formatting)
    {
        _pendingParagraphTextElementFormatting = formatting;
        _hasPendingParagraphTextElementFormatting = true;
        return this;
    }

    /// <summary>
    /// Applies pending paragraph formatting to the next paragraph.
    /// </summary>
    /// <remarks>
    /// Pending values are consumed by the next paragraph that is created.
    /// Once applied, the value is removed from the pending state.
    /// </remarks>
    public DocumentSnapshotBuilder SetPendingParagraphFormatting(BlockFormatting formatting)
    {
        _pendingParagraphFormatting = formatting;
        _hasPendingParagraphFormatting = true;
        return this;
    }

    /// <summary>
    /// Applies conversion metadata to the current paragraph.
    /// </summary>
    public DocumentSnapshotBuilder SetParagraphFormatMetadata(object? metadata)
    {
        // Likewise, metadata set with no paragraph open goes to the next paragraph. A null value
        // clears the pending metadata.
        if (_current is not null)
        {
            _current.FormatMetadata = metadata;
        }
        else
        {
            _pendingParagraphMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Starts a section and applies section formatting.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public DocumentSnapshotBuilder StartSection(
        BlockFormatting formatting,
        TextElementFormatting textElementFormatting)
    {
        // This overload passes default(SectionPageSetup), which may differ from
        // SectionPageSetup.Default, the value a frame starts with.
        return StartSection(formatting, textElementFormatting, default(SectionPageSetup));
    }

    /// <summary>
    /// Starts a section and applies section formatting and page setup.
    /// </summary>
    public DocumentSnapshotBuilder StartSection(
        BlockFormatting formatting = default,
        TextElementFormatting textElementFormatting = default,
        SectionPageSetup pageSetup = default)
    {
        // Sections are not nested here. Starting a section closes the one already open and adds it
        // to its parent.
        EndParagraphAndFlushPageBreak();
        FlushCurrentContainer();

        _activeSectionFrame = new SnapshotNodeBuilder(TextDocumentNodeKind.Section, _textLength)
        {
            BlockFormatting = formatting,
            TextElementFormatting = textElementFormatting,
            SectionPageSetup = pageSetup
        };
        return this;
    }

    /// <summary>
    /// Sets page setup metadata on the open section. Has no effect unless a section is open.
    /// </summary>
    public DocumentSnapshotBuilder SetSectionPageSetup(SectionPageSetup pageSetup)
    {
        // Only a Section frame takes page setup. A container frame opened with StartContainer
        // ignores it.
        if (_activeSectionFrame?.Kind == TextDocumentNodeKind.Section)
        {
            _activeSectionFrame.SectionPageSetup = pageSetup;
        }
        return this;
    }

    /// <summary>
    /// Sets page band references on the open section. Has no effect unless a section is open.
    /// </summary>
    public DocumentSnapshotBuilder SetSectionPageBandReferences(PageBandReferences? references)
    {
        if (_activeSectionFrame?.Kind == TextDocumentNodeKind.Section)
        {
            _activeSectionFrame.PageBandReferences = references;
        }
        return this;
    }

    /// <summary>
    /// Current length of the document's accumulated text arena.
    /// </summary>
    internal int TextLength => _textLength;

    private void AppendTextToArena(ReadOnlyMemory<char> text)
    {
        if (text.Length == 0)
        {
            return;
        }

        FlushDeferredText();
        EnsureTextCapacity(_textLength + text.Length);
        text.Span.CopyTo(_text.AsSpan(_textLength));
        _textLength += text.Length;
    }

    /// <summary>
    /// Bulk text is kept by reference until some incremental append needs a real arena. It is then
    /// copied once to offset 0. _textLength already counts those characters, so no offset moves.
    /// </summary>
    private void FlushDeferredText()
    {
        if (_deferredText is not { } text)
        {
            return;
        }

        _deferredText = null;
        EnsureTextCapacity(text.Length);
        text.Span.CopyTo(_text);
    }

    private void EnsureTextCapacity(int requiredCapacity)
    {
        if (requiredCapacity <= _text.Length)
        {
            return;
        }

        // Capacity doubles from 1024 or from the current size. Example: a 1024 array needing 3000
        // grows to 2048 and then 4096. ArrayPool may hand back a larger array than asked for.
        var newCapacity = _text.Length == 0 ? 1024 : _text.Length;
        while (newCapacity < requiredCapacity)
        {
            newCapacity *= 2;
        }

        var newText = ArrayPool<char>.Shared.Rent(newCapacity);
        // While deferred text has not been flushed, _textLength can exceed the size of the current
        // array. Clamping copies only the characters that are really present. With an empty array
        // this is 0.
        var copyLength = Math.Min(_textLength, _text.Length);
        if (copyLength > 0)
        {
            _text.AsSpan(0, copyLength).CopyTo(newText);
        }

        // The old array goes back to the pool only after its contents are copied. After it is
        // returned, this builder must not read it again.
        ReleaseRentedText();
        _text = newText;
    }

    private void ReleaseRentedText()
    {
        if (_text.Length == 0)
        {
            return;
        }

        ArrayPool<char>.Shared.Return(_text, clearArray: false);
        _text = [];
    }

    /// <summary>
    /// Adds a footnote content fragment to the snapshot being built.
    /// </summary>
    public DocumentSnapshotBuilder AddFootnote(int noteId, DocumentSnapshot content, string? label = null)
    {
        // Footnotes are kept in the order they were added, and noteId is not checked for
        // duplicates.
        _ = content ?? throw new ArgumentNullException(nameof(content));

        _footnotes ??= new List<FootnoteSnapshot>();
        _footnotes.Add(new FootnoteSnapshot(noteId, content, label));
        return this;
    }

    /// <summary>
    /// Adds a page band with the given role and rule to the snapshot being built.
    /// </summary>
    public DocumentSnapshotBuilder AddPageBand(
        DocumentSnapshot content,
        PageBandRole role,
        PageBandRule rule,
        out Guid id,
        string? name = null)
    {
        _ = content ?? throw new ArgumentNullException(nameof(content));

        _pageBands ??= new List<PageBandSnapshot>();
        // Each band gets a new Guid, which is returned so that sections can refer to it.
        var band = new PageBandSnapshot(
            name,
            content,
            role,
            rule,
            Guid.NewGuid());
        _pageBands.Add(band);
        id = band.Id;
        return this;
    }

    /// <summary>
    /// Sets format metadata on the open section frame.
    /// </summary>
    public DocumentSnapshotBuilder SetSectionFormatMetadata(object? metadata)
    {
        if (_activeSectionFrame?.Kind == TextDocumentNodeKind.Section)
        {
            _activeSectionFrame.FormatMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Closes the current section.
    /// </summary>
    public DocumentSnapshotBuilder EndSection()
    {
        EndParagraphAndFlushPageBreak();
        FlushCurrentContainer();
        return this;
    }

    /// <summary>
    /// Starts a structural container such as a quote or code block.
    /// </summary>
    /// <remarks>
    /// Containers keep the parent layout context intact while nested content is written into a child
    /// frame. Call <see cref="EndContainer"/> to restore both the current node and the enclosing
    /// parent state.
    /// </remarks>
    public DocumentSnapshotBuilder StartContainer(
        TextDocumentNodeKind kind,
        BlockFormatting formatting = default,
        TextElementFormatting textElementFormatting = default)
    {
        EndParagraphAndFlushPageBreak();

        // The frame saves the section or container, list item, cell and list that were open, and
        // clears the last three. Content inside the new container then goes to the container frame
        // and not to the enclosing structure.
        _containerStack.Push(new ContainerFrame(_activeSectionFrame, _currentListItem, _currentCell, _currentList));
        _currentListItem = null;
        _currentCell = null;
        _currentList = null;
        _activeSectionFrame = new SnapshotNodeBuilder(kind, _textLength)
        {
            BlockFormatting = formatting,
            TextElementFormatting = textElementFormatting,
        };
        return this;
    }

    /// <summary>
    /// Closes the current structural container.
    /// </summary>
    public DocumentSnapshotBuilder EndContainer()
    {
        EndParagraphAndFlushPageBreak();
        FlushCurrentContainer();
        RestoreParentContext();
        return this;
    }

    /// <summary>
    /// Sets custom data on the current container, section, list item or cell frame.
    /// </summary>
    public DocumentSnapshotBuilder SetContainerCustomData(object? data)
    {
        // Order of precedence: section or container frame, then list item, then cell. Only the
        // first one that is open receives the data.
        if (_activeSectionFrame is { } section)
        {
            section.CustomData = data;
        }
        else if (_currentListItem is { } item)
        {
            item.CustomData = data;
        }
        else if (_currentCell is { } cell)
        {
            cell.CustomData = data;
        }

        return this;
    }

    /// <summary>
    /// Overrides the document-level formatting state.
    /// </summary>
    public DocumentSnapshotBuilder SetDocumentFormatting(DocumentFormatting formatting)
    {
        _documentFormatting = formatting;
        return this;
    }

    /// <summary>
    /// Sets the footnote reference numbering format.
    /// </summary>
    public DocumentSnapshotBuilder SetFootnoteNumberFormat(FootnoteNumberFormat format)
    {
        _documentFormatting = _documentFormatting with { FootnoteNumberFormat = format };
        return this;
    }

    /// <summary>
    /// Sets the root document text element formatting.
    /// </summary>
    public DocumentSnapshotBuilder SetDocumentTextElementFormatting(TextElementFormatting formatting)
    {
        _root.TextElementFormatting = formatting;
        return this;
    }

    /// <summary>
    /// Sets format metadata on the snapshot without adding any child nodes.
    /// </summary>
    public DocumentSnapshotBuilder SetDocumentFormatMetadata(object? metadata)
    {
        _snapshotMetadata = metadata;
        return this;
    }

    /// <summary>
    /// Starts a bulleted or ordered list.
    /// </summary>
    public DocumentSnapshotBuilder StartList(TextMarkerStyle markerStyle = TextMarkerStyle.Disc, int startIndex = 1)
    {
        // Starting a list while an item is open nests the new list inside that item.
        if (_currentListItem is not null)
        {
            return StartNestedList(markerStyle, startIndex);
        }

        EndParagraphAndFlushPageBreak();
        FlushCurrentListItem();

        // A new top-level list must not land inside the list item that is open, so item scope is
        // skipped when its parent is picked. The parent is fixed now and used when the list
        // closes.
        var parent = GetStructuralParentNode(keepListItemScope: false);
        var list = new SnapshotNodeBuilder(TextDocumentNodeKind.List, _textLength)
        {
            ListFormatting = new ListFormatting
            {
                MarkerStyle = markerStyle,
                StartIndex = startIndex,
            },
            BlockFormatting = BlockFormatting.Default,
        };
        // For a top-level list there is no list item to restore on close, so ParentListItem is
        // null.
        _listStack.Push(new ListContext(list, parent, null));

        _currentList = list;
        _currentListItem = null;
        return this;
    }

    /// <summary>
    /// Starts a nested list inside the currently open list item.
    /// </summary>
    public DocumentSnapshotBuilder StartNestedList(TextMarkerStyle markerStyle = TextMarkerStyle.Disc, int startIndex = 1)
    {
        if (_currentListItem is null)
        {
            AddListItem();
        }

        EndCurrentParagraph();
        var parent = _currentListItem!;

        var list = new SnapshotNodeBuilder(TextDocumentNodeKind.List, _textLength)
        {
            ListFormatting = new ListFormatting
            {
                MarkerStyle = markerStyle,
                StartIndex = startIndex,
            },
        };
        // A nested list is added to the open item when it closes, and that item becomes current
        // again so more content can follow the nested list.
        _listStack.Push(new ListContext(list, parent, parent));

        _currentList = list;
        _currentListItem = null;
        return this;
    }

    /// <summary>
    /// Adds a new list item and optional text.
    /// </summary>
    public DocumentSnapshotBuilder AddListItem(string text)
    {
        AddListItem();
        AddText(text);
        return this;
    }

    /// <summary>
    /// Starts a new list item.
    /// </summary>
    public DocumentSnapshotBuilder AddListItem()
    {
        return AddListItem(TextDocumentNodeKind.ListItem);
    }

    /// <summary>
    /// Starts a list item of a specific kind.
    /// </summary>
    /// <param name="kind">The list item kind to create.</param>
    /// <remarks>
    /// List items can be nested inside each other, but once a nested list is produced the parent list
    /// context is restored from the list stack when the nested list is closed.
    /// </remarks>
    public DocumentSnapshotBuilder AddListItem(TextDocumentNodeKind kind)
    {
        // Adding an item with no list open implicitly starts a disc list that begins at 1.
        if (_currentList is null)
        {
            StartList();
        }

        EndCurrentParagraph();
        FlushCurrentListItem();

        _currentListItem = new SnapshotNodeBuilder(kind, _textLength);
        return this;
    }

    /// <summary>
    /// Applies formatting to the current list item.
    /// </summary>
    public DocumentSnapshotBuilder SetListItemFormatting(BlockFormatting formatting)
    {
        if (_currentListItem is not null)
        {
            _currentListItem.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Applies text element formatting to the current list item.
    /// </summary>
    public DocumentSnapshotBuilder SetListItemTextElementFormatting(TextElementFormatting formatting)
    {
        if (_currentListItem is not null)
        {
            _currentListItem.TextElementFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Applies conversion metadata to the current list item.
    /// </summary>
    public DocumentSnapshotBuilder SetListItemFormatMetadata(object? metadata)
    {
        if (_currentListItem is not null)
        {
            _currentListItem.FormatMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Sets conversion metadata on the active list frame.
    /// </summary>
    public DocumentSnapshotBuilder SetListFormatMetadata(object? metadata)
    {
        if (_currentList is not null)
        {
            _currentList.FormatMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Applies block formatting to the current list node.
    /// </summary>
    public DocumentSnapshotBuilder SetListBlockFormatting(BlockFormatting formatting)
    {
        if (_currentList is not null)
        {
            _currentList.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Sets the list marker offset.
    /// </summary>
    public DocumentSnapshotBuilder SetListMarkerOffset(double markerOffset)
    {
        if (_currentList is not null)
        {
            _currentList.ListFormatting = _currentList.ListFormatting with { MarkerOffset = markerOffset };
        }

        return this;
    }

    /// <summary>
    /// Sets the list marker alignment.
    /// </summary>
    public DocumentSnapshotBuilder SetListMarkerAlignment(TextAlignment markerAlignment)
    {
        if (_currentList is not null)
        {
            _currentList.ListFormatting = _currentList.ListFormatting with { MarkerAlignment = markerAlignment };
        }

        return this;
    }

    /// <summary>
    /// Ends the list and clears any current list-item scope.
    /// </summary>
    public DocumentSnapshotBuilder EndList()
    {
        EndParagraphAndFlushPageBreak();
        FlushCurrentListItem();

        // With no list open, this only clears list state.
        if (_listStack.Count == 0)
        {
            _currentList = null;
            _currentListItem = null;
            return this;
        }

        var context = _listStack.Pop();
        var builtList = context.List.Build2();
        context.Parent!.AddChild(builtList);

        // The enclosing list, if any, becomes current again. That is the next entry on the stack.
        _currentList = _listStack.Count > 0 ? _listStack.Peek().List : null;
        _currentListItem = context.ParentListItem;
        return this;
    }

    /// <summary>
    /// Starts a table node.
    /// </summary>
    /// <remarks>
    /// The resulting snapshot nests rows through an internal row-group node so the existing arena and
    /// character offset conventions remain valid for editing.
    /// </remarks>
    public DocumentSnapshotBuilder StartTable()
    {
        EndParagraphAndFlushPageBreak();

        // Starting a table while another is open closes the earlier one first, so tables do not
        // nest through this method.
        if (_currentTable is not null)
        {
            EndTable();
        }

        _currentTable = new SnapshotNodeBuilder(TextDocumentNodeKind.Table, _textLength);

        return this;
    }

    /// <summary>
    /// Starts a deferred table assembly mode for editor-time cell construction.
    /// </summary>
    public DocumentSnapshotBuilder BeginDeferredTableCells()
    {
        // Deferred mode turns on only when a table is open. Otherwise this call does nothing.
        if (_currentTable is not null)
        {
            _deferredTableCellsMode = true;
            _deferredTableRows = new List<(SnapshotNodeBuilder Row, List<SnapshotNodeBuilder> Cells)>();
            _deferredTableCurrentRowCells = null;
            _deferredTableRemovedCells.Clear();
        }

        return this;
    }

    /// <summary>
    /// Stores span metadata for a deferred cell.
    /// </summary>
    public DocumentSnapshotBuilder SetDeferredTableCellSpan(int rowIndex, int cellIndex, int columnSpan, int rowSpan)
    {
        var cell = GetDeferredTableCell(rowIndex, cellIndex);
        if (cell is not null)
        {
            // A span of 1 or less is stored as null, so only real merges are recorded.
            var formatting = cell.BlockFormatting with
            {
                ColumnSpan = columnSpan > 1 ? columnSpan : null,
                RowSpan = rowSpan > 1 ? rowSpan : null,
            };
            cell.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Marks a deferred cell as removed so it is omitted when the table is assembled.
    /// </summary>
    public DocumentSnapshotBuilder DropDeferredTableCell(int rowIndex, int cellIndex)
    {
        if (GetDeferredTableCell(rowIndex, cellIndex) is not null)
        {
            // Removal is keyed by the authored row and cell indices. Dropping one cell does not
            // shift the indices of the others, and the skipped cell is still counted by
            // GetDeferredTableRowCellCount.
            _deferredTableRemovedCells.Add((rowIndex, cellIndex));
        }

        return this;
    }

    /// <summary>
    /// Returns the authored cell count for a deferred row, or <c>-1</c> when there is no such deferred row.
    /// </summary>
    public int GetDeferredTableRowCellCount(int rowIndex)
    {
        // Returns -1 for a negative index, an index past the last row, or a table that is not in
        // deferred mode.
        if (_deferredTableRows is not null && rowIndex >= 0 && rowIndex < _deferredTableRows.Count)
        {
            return _deferredTableRows[rowIndex].Cells.Count;
        }

        return -1;
    }

    private SnapshotNodeBuilder? GetDeferredTableCell(int rowIndex, int cellIndex)
    {
        if (_deferredTableRows is not null
            && rowIndex >= 0
            && rowIndex < _deferredTableRows.Count
            && cellIndex >= 0
            && cellIndex < _deferredTableRows[rowIndex].Cells.Count)
        {
            return _deferredTableRows[rowIndex].Cells[cellIndex];
        }

        return null;
    }

    /// <summary>
    /// A cell is recorded only when a deferred row exists, and the open cell reference is always
    /// cleared.
    /// </summary>
    private void CommitDeferredTableCell()
    {
        if (_currentCell is not null && _deferredTableCurrentRowCells is not null)
        {
            _deferredTableCurrentRowCells.Add(_currentCell);
        }

        _currentCell = null;
    }

    /// <summary>
    /// Sets custom format metadata on the current table frame.
    /// </summary>
    public DocumentSnapshotBuilder SetTableFormatMetadata(object? metadata)
    {
        if (_currentTable is not null)
        {
            _currentTable.FormatMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Applies formatting to the current table frame.
    /// </summary>
    public DocumentSnapshotBuilder SetTableBlockFormatting(BlockFormatting formatting)
    {
        if (_currentTable is not null)
        {
            _currentTable.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Applies explicit column widths to the current table frame.
    /// </summary>
    /// <param name="widths">
    /// One width per column in pixel units (<see cref="GridUnitType.Pixel" />).
    /// Passing <c>null</c> or an empty list leaves the columns unchanged.
    /// </param>
    public DocumentSnapshotBuilder SetTableColumns(IReadOnlyList<double>? widths)
    {
        if (_currentTable is null || widths is null || widths.Count == 0)
        {
            return this;
        }

        // Each width becomes a pixel column. Example: [100, 50] gives two pixel columns of 100 and
        // 50.
        var builder = ImmutableArray.CreateBuilder<TableColumnWidth>(widths.Count);
        for (var i = 0; i < widths.Count; i++)
        {
            builder.Add(new TableColumnWidth(widths[i], GridUnitType.Pixel));
        }

        _currentTable.TableFormatting = _currentTable.TableFormatting with { Columns = builder.MoveToImmutable().ToArray() };

        return this;
    }

    /// <summary>
    /// Applies per-column width definitions to the current table frame,
    /// keeping each column's own <see cref="GridUnitType"/>.
    /// </summary>
    internal DocumentSnapshotBuilder ApplyTableColumns(IReadOnlyList<TableColumnWidth>? widths)
    {
        if (_currentTable is null || widths is null || widths.Count == 0)
        {
            return this;
        }

        _currentTable.TableFormatting = _currentTable.TableFormatting with { Columns = widths.ToArray() };
        return this;
    }

    /// <summary>
    /// Sets the interior cell-grid border width and color. A width of zero or less
    /// leaves the table unchanged.
    /// </summary>
    public DocumentSnapshotBuilder SetTableInteriorBorders(double width, uint? colorArgb)
    {
        // A width of zero or less is ignored. A null colour is still stored when the width is
        // valid.
        if (_currentTable is null || width <= 0)
        {
            return this;
        }

        _currentTable.TableFormatting = _currentTable.TableFormatting with
        {
            InsideBorderWidth = width,
            InsideBorderArgb = colorArgb,
        };
        return this;
    }

    /// <summary>
    /// Starts a new table row in the current table.
    /// </summary>
    public DocumentSnapshotBuilder StartTableRow()
    {
        // A row started with no table open implicitly opens one.
        if (_currentTable is null)
        {
            StartTable();
        }

        EndParagraphAndFlushPageBreak();
        // In deferred mode, rows and cells are only recorded, and the hierarchy is assembled in
        // EndTable. The cell that was open is committed to the row before it.
        if (_deferredTableCellsMode)
        {
            CommitDeferredTableCell();
            _currentRowGroup = new SnapshotNodeBuilder(TextDocumentNodeKind.TableRow, startOffset: _textLength);
            _deferredTableCurrentRowCells = new List<SnapshotNodeBuilder>();
            _deferredTableRows!.Add((_currentRowGroup, _deferredTableCurrentRowCells));
            return this;
        }

        FlushCurrentTableRow();

        if (_currentTableRowGroup is null)
        {
            // All rows go into one TableRowGroup node. It is created on the first row and added to
            // the table in EndTable.
            _currentTableRowGroup = new SnapshotNodeBuilder(TextDocumentNodeKind.TableRowGroup, startOffset: _textLength);
        }

        _currentRowGroup = new SnapshotNodeBuilder(TextDocumentNodeKind.TableRow, startOffset: _textLength);
        return this;
    }

    /// <summary>
    /// Starts a new table cell in the current row.
    /// </summary>
    public DocumentSnapshotBuilder StartTableCell()
    {
        // A cell started with no row open implicitly opens a row, and a table too if needed.
        if (_currentRowGroup is null)
        {
            StartTableRow();
        }

        EndParagraphAndFlushPageBreak();
        if (_deferredTableCellsMode)
        {
            CommitDeferredTableCell();
            _currentCell = new SnapshotNodeBuilder(TextDocumentNodeKind.TableCell, startOffset: _textLength);
            return this;
        }

        FlushCurrentTableCell();

        _currentCell = new SnapshotNodeBuilder(TextDocumentNodeKind.TableCell, startOffset: _textLength);
        return this;
    }

    /// <summary>
    /// Sets the background color of the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder SetTableCellBackground(uint argb)
    {
        if (_currentCell is not null && _currentCell.Kind == TextDocumentNodeKind.TableCell)
        {
            var textElementFormatting = _currentCell.TextElementFormatting;
            _currentCell.TextElementFormatting = textElementFormatting with { BackgroundArgb = argb };
        }
        return this;
    }

    /// <summary>
    /// Sets text element formatting for the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder SetTableCellTextElementFormatting(TextElementFormatting formatting)
    {
        if (_currentCell is not null && _currentCell.Kind == TextDocumentNodeKind.TableCell)
        {
            _currentCell.TextElementFormatting = formatting;
        }
        return this;
    }

    /// <summary>
    /// Sets text element formatting for the current table row.
    /// </summary>
    public DocumentSnapshotBuilder SetTableRowTextElementFormatting(TextElementFormatting formatting)
    {
        if (_currentRowGroup is not null)
        {
            _currentRowGroup.TextElementFormatting = formatting;
        }
        return this;
    }

    /// <summary>
    /// Sets the minimum height of the current table row in pixel units.
    /// </summary>
    public DocumentSnapshotBuilder SetTableRowHeight(double height)
    {
        if (_currentRowGroup is not null)
        {
            var formatting = _currentRowGroup.BlockFormatting with { MinHeight = height };
            _currentRowGroup.BlockFormatting = formatting;
        }
        return this;
    }

    /// <summary>
    /// Sets border and padding formatting on the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder SetTableCellBorders(
        Thickness? borderThickness,
        uint? borderBrushArgb,
        Thickness? padding)
    {
        if (_currentCell is not null && _currentCell.Kind == TextDocumentNodeKind.TableCell)
        {
            var formatting = _currentCell.BlockFormatting;
            // Only the values given replace their counterparts. A null argument keeps the value
            // the cell already has.
            if (borderThickness is not null)
            {
                formatting = formatting with { BorderThickness = borderThickness };
            }

            if (borderBrushArgb is not null)
            {
                formatting = formatting with { BorderBrushArgb = borderBrushArgb };
            }

            if (padding is not null)
            {
                formatting = formatting with { Padding = padding };
            }

            _currentCell.BlockFormatting = formatting;
        }
        return this;
    }

    /// <summary>
    /// Sets the vertical alignment of content inside the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder SetTableCellVerticalAlignment(VerticalAlignment verticalAlignment)
    {
        if (_currentCell is not null && _currentCell.Kind == TextDocumentNodeKind.TableCell)
        {
            var formatting = _currentCell.BlockFormatting with { VerticalAlignment = verticalAlignment };
            _currentCell.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Sets horizontal and vertical merge spans for the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder SetTableCellSpan(int columnSpan, int rowSpan)
    {
        if (_currentCell is not null && _currentCell.Kind == TextDocumentNodeKind.TableCell)
        {
            // Same rule as for deferred cells: a span of 1 or less means no merge and is stored as
            // null.
            var formatting = _currentCell.BlockFormatting with
            {
                ColumnSpan = columnSpan > 1 ? columnSpan : null,
                RowSpan = rowSpan > 1 ? rowSpan : null,
            };
            _currentCell.BlockFormatting = formatting;
        }

        return this;
    }

    /// <summary>
    /// Closes the current table cell.
    /// </summary>
    public DocumentSnapshotBuilder EndTableCell()
    {
        EndParagraphAndFlushPageBreak();

        if (_deferredTableCellsMode)
        {
            CommitDeferredTableCell();
            return this;
        }

        FlushCurrentTableCell();
        return this;
    }

    /// <summary>
    /// Sets format metadata on the current table row frame.
    /// </summary>
    public DocumentSnapshotBuilder SetRowFormatMetadata(object? metadata)
    {
        if (_currentRowGroup is not null)
        {
            _currentRowGroup.FormatMetadata = metadata;
        }

        return this;
    }

    /// <summary>
    /// Sets custom data payload on the current table row frame.
    /// </summary>
    public DocumentSnapshotBuilder SetRowCustomData(object? data)
    {
        if (_currentRowGroup is not null)
        {
            _currentRowGroup.CustomData = data;
        }

        return this;
    }

    /// <summary>
    /// Closes the current table row.
    /// </summary>
    public DocumentSnapshotBuilder EndTableRow()
    {
        EndParagraphAndFlushPageBreak();

        if (_deferredTableCellsMode)
        {
            CommitDeferredTableCell();
            return this;
        }

        FlushCurrentTableRow();
        return this;
    }

    /// <summary>
    /// Closes the current table.
    /// </summary>
    public DocumentSnapshotBuilder EndTable()
    {
        EndParagraphAndFlushPageBreak();

        if (_deferredTableCellsMode)
        {
            AssembleDeferredTable();
            return this;
        }

        FlushCurrentTableRowGroup();

        if (_currentTable is not null)
        {
            var builtTable = _currentTable.Build2();
            AddStructuralChild(builtTable);
            _currentTable = null;
        }

        return this;
    }

    /// <summary>
    /// Assembles the recorded deferred cells and rows into the final table layout.
    /// </summary>
    private void AssembleDeferredTable()
    {
        CommitDeferredTableCell();

        if (_currentTable is not null && _deferredTableRows is not null)
        {
            // The row group starts at the first recorded row. With no rows, it starts where the
            // table starts.
            var tableStart = _deferredTableRows.Count > 0
                ? _deferredTableRows[0].Row.Start
                : _currentTable.Start;
            var rowGroup = new SnapshotNodeBuilder(TextDocumentNodeKind.TableRowGroup, startOffset: tableStart);

            for (var i = 0; i < _deferredTableRows.Count; i++)
            {
                var (row, cells) = _deferredTableRows[i];
                for (var j = 0; j < cells.Count; j++)
                {
                    // Dropped cells are skipped. The row's length is then the sum of the cells
                    // that remain.
                    if (_deferredTableRemovedCells.Contains((i, j)))
                    {
                        continue;
                    }

                    row.AddChild(cells[j].Build2());
                }

                rowGroup.AddChild(row.Build2());
            }

            _currentTable.AddChild(rowGroup.Build2());
            var builtTable = _currentTable.Build2();
            AddStructuralChild(builtTable);
            _currentTable = null;
        }

        // Deferred state is reset even when no table was open, so a later table starts in
        // immediate mode.
        _deferredTableCellsMode = false;
        _deferredTableRows = null;
        _deferredTableCurrentRowCells = null;
        _currentRowGroup = null;
        _currentCell = null;
        _deferredTableRemovedCells.Clear();
    }

    /// <summary>
    /// Builds the final document snapshot.
    /// </summary>
    public DocumentSnapshot Build()
    {
        // Closing happens from the inside out. First the open paragraph and the innermost
        // container close, then each saved container level is restored and closed, then any open
        // table, then every open list.
        EndParagraphAndFlushPageBreak();
        FlushCurrentContainer();

        while (_containerStack.Count > 0)
        {
            RestoreParentContext();
            EndParagraphAndFlushPageBreak();
            FlushCurrentContainer();
        }

        if (_currentTable is not null)
        {
            EndTable();
        }

        while (_listStack.Count > 0)
        {
            EndList();
        }

        var rootNode = _root.Build2();
        if (_snapshotMetadata is not null)
        {
            rootNode.FormatMetadata = _snapshotMetadata;
        }

        var textArena = new TextStore();
        // If no incremental append ever flushed it, the bulk buffer becomes the whole arena
        // without a copy. Otherwise the rented arena is copied out below.
        if (_deferredText is { } deferredText)
        {
            textArena.Insert(0, deferredText);
        }
        else if (_textLength > 0)
        {
            // The text is copied into separate strings of at most CopyChunkSize characters.
            // Example: 20000 characters give segments of 8192, 8192 and 3616.
            for (var offset = 0; offset < _textLength; offset += CopyChunkSize)
            {
                var chunkLength = Math.Min(CopyChunkSize, _textLength - offset);
                textArena.Insert(offset, new string(_text, offset, chunkLength).AsMemory());
            }

            // The rented array is returned only after its text has been copied into strings,
            // because the snapshot must not point into pooled memory.
            ReleaseRentedText();
        }

        // The snapshot begins at version 1, and its length is the full arena length, bulk text
        // included.
        var snapshot = new DocumentSnapshot(textArena.Build(), _textLength, rootNode, 1L, _documentFormatting);
        if (_pageBands is not null)
        {
            snapshot.PageBands = _pageBands.ToArray();
        }

        if (_footnotes is not null)
        {
            snapshot.Footnotes = _footnotes.ToArray();
        }

        return snapshot;
    }

    private void EnsureParagraph()
    {
        // Inline content added with no paragraph open creates a plain paragraph, which also uses
        // up any pending formatting.
        if (_current is null)
        {
            _current = new SnapshotNodeBuilder(TextDocumentNodeKind.Paragraph, _textLength);
            if (_hasPendingParagraphFormatting)
            {
                _current.BlockFormatting = _pendingParagraphFormatting;
                _hasPendingParagraphFormatting = false;
            }

            if (_hasPendingParagraphTextElementFormatting)
            {
                _current.TextElementFormatting = _pendingParagraphTextElementFormatting;
                _hasPendingParagraphTextElementFormatting = false;
            }

            if (_pendingParagraphMetadata is not null)
            {
                _current.FormatMetadata = _pendingParagraphMetadata;
                _pendingParagraphMetadata = null;
            }
        }
    }

    private void EndCurrentParagraph()
    {
        if (_current is null)
        {
            return;
        }

        if (_pendingPageBreakBefore)
        {
            if (_current.ChildCount == 0)
            {
                _current = null;
                return;
            }

            var formatting = _current.BlockFormatting;
            formatting.PageBreakBefore = true;
            _current.BlockFormatting = formatting;
            _pendingPageBreakBefore = false;
        }

        var paragraph = _current.Build2();
        // A pending page break is applied only to a paragraph that has content. An empty paragraph
        // is dropped here and the flag stays set, so the break moves on to the next paragraph that
        // does have content.
        AddStructuralChild(paragraph);
        _current = null;
    }

    /// <summary>
    /// Structural boundaries such as lists, tables, sections and containers call this so that a
    /// page break still pending is not lost when no later paragraph exists in the same parent. It
    /// emits an empty paragraph that carries the break.
    /// </summary>
    private void EndParagraphAndFlushPageBreak()
    {
        EndCurrentParagraph();
        if (!_pendingPageBreakBefore)
        {
            return;
        }

        _pendingPageBreakBefore = false;
        var emit = new SnapshotNodeBuilder(TextDocumentNodeKind.Paragraph, _textLength);
        var fmt = BlockFormatting.Default;
        fmt.PageBreakBefore = true;
        emit.BlockFormatting = fmt;
        AddStructuralChild(emit.Build2());
    }

    private void FlushCurrentListItem()
    {
        if (_currentListItem is null || _currentList is null)
        {
            return;
        }

        var listItem = _currentListItem.Build2();
        _currentList.AddChild(listItem);
        _currentListItem = null;
    }

    /// <summary>
    /// A cell is added only to an open row. With no row, it stays open.
    /// </summary>
    private void FlushCurrentTableCell()
    {
        if (_currentCell is null || _currentRowGroup is null)
        {
            return;
        }

        var cell = _currentCell.Build2();
        _currentRowGroup.AddChild(cell);
        _currentCell = null;
    }

    private void FlushCurrentTableRow()
    {
        FlushCurrentTableCell();

        if (_currentRowGroup is null)
        {
            return;
        }

        var rowNode = _currentRowGroup.Build2();

        // A row goes into the row group when one exists, and straight into the table otherwise.
        if (_currentTableRowGroup is not null)
        {
            _currentTableRowGroup.AddChild(rowNode);
        }
        else if (_currentTable is not null)
        {
            _currentTable.AddChild(rowNode);
        }

        _currentRowGroup = null;
    }

    private void FlushCurrentTableRowGroup()
    {
        FlushCurrentTableRow();

        if (_currentTableRowGroup is null || _currentTable is null)
        {
            return;
        }

        var rowGroup = _currentTableRowGroup.Build2();
        _currentTable.AddChild(rowGroup);
        _currentTableRowGroup = null;
    }

    private void AddStructuralChild(SnapshotNode node)
    {
        GetStructuralParentNode(keepListItemScope: true).AddChild(node);
    }

    /// <summary>
    /// The order of precedence is the open list item (only when asked for), then the open cell,
    /// then the open section or container frame, then the root.
    /// </summary>
    private SnapshotNodeBuilder GetStructuralParentNode(bool keepListItemScope)
    {
        if (keepListItemScope && _currentListItem is not null)
        {
            return _currentListItem;
        }

        if (_currentCell is not null)
        {
            return _currentCell;
        }

        if (_activeSectionFrame is not null)
        {
            return _activeSectionFrame;
        }

        return _root;
    }

    /// <summary>
    /// This does nothing when no section or container frame is open. A closed frame goes to the
    /// parent saved on the container stack, or to the root.
    /// </summary>
    private void FlushCurrentContainer()
    {
        if (_activeSectionFrame is not { } section)
        {
            return;
        }

        var container = section.Build2();
        _activeSectionFrame = null;
        GetStructuralParent().AddChild(container);
    }

    private SnapshotNodeBuilder GetStructuralParent()
    {
        if (_containerStack.Count == 0)
        {
            return _root;
        }

        var context = _containerStack.Peek();
        // A closed container goes to the structure that was open when it started. Order of
        // precedence: list item, cell, enclosing container, root.
        return context.ListItem ?? context.Cell ?? context.Container ?? _root;
    }

    /// <summary>
    /// With nothing saved, only the current frame is cleared. Otherwise all four saved references
    /// come back together.
    /// </summary>
    private void RestoreParentContext()
    {
        if (_containerStack.Count == 0)
        {
            _activeSectionFrame = null;
            return;
        }

        var context = _containerStack.Pop();
        _activeSectionFrame = context.Container;
        _currentListItem = context.ListItem;
        _currentCell = context.Cell;
        _currentList = context.List;
    }

    private SnapshotNode CreateInlineSnapshotNode(InlineDraft inline)
    {
        if (inline is RunInlineDraft run)
        {
            var runStart = _textLength;
            if (!string.IsNullOrEmpty(run.Text))
            {
                AppendTextToArena(run.Text.AsMemory());
            }
            var runNode = new RunSnapshotNode(runStart, run.Text.Length, run.Formatting, elementFormatting: run.ElementFormatting);
            if (run.FormatMetadata is not null)
            {
                runNode.FormatMetadata = run.FormatMetadata;
            }

            return runNode;
        }

        if (inline is LineBreakInlineDraft lineBreak)
        {
            var start = _textLength;
            var textLength = 0;
            // A line break takes up text only when asked to. It is then Environment.NewLine, which
            // is one or two characters depending on the platform. Otherwise its length is 0.
            if (lineBreak.PreserveTextContent)
            {
                var value = Environment.NewLine;
                AppendTextToArena(value.AsMemory());
                textLength = value.Length;
            }

            var lineBreakNode = new InlineSnapshotNode(
                TextDocumentNodeKind.LineBreak,
                start,
                textLength,
                lineBreak.Formatting,
                elementFormatting: lineBreak.ElementFormatting);
            if (lineBreak.FormatMetadata is not null)
            {
                lineBreakNode.FormatMetadata = lineBreak.FormatMetadata;
            }

            return lineBreakNode;
        }

        if (inline is PageNumberFieldInlineDraft pageNumberField)
        {
            var fieldStart = _textLength;
            // Fields, footnote markers and images each stand on one U+FFFC character, so every one
            // of these nodes has length 1.
            AppendTextToArena(ObjectReplacementCharacter.AsMemory());
            var fieldNode = new PageNumberFieldSnapshotNode(
                TextDocumentNodeKind.PageNumberField,
                fieldStart,
                1,
                SnapshotNode.EmptyChildren,
                pageNumberField.FieldKind,
                pageNumberField.ElementFormatting);
            if (pageNumberField.FormatMetadata is not null)
            {
                fieldNode.FormatMetadata = pageNumberField.FormatMetadata;
            }

            return fieldNode;
        }

        if (inline is FootnoteReferenceInlineDraft or FootnoteCitationInlineDraft)
        {
            var noteId = inline is FootnoteReferenceInlineDraft reference
                ? reference.NoteId
                : ((FootnoteCitationInlineDraft)inline).NoteId;
            var referenceStart = _textLength;
            AppendTextToArena(ObjectReplacementCharacter.AsMemory());
            var referenceNode = new FootnoteReferenceSnapshotNode(
                inline.Kind,
                referenceStart,
                1,
                SnapshotNode.EmptyChildren,
                noteId,
                inline.ElementFormatting);
            if (inline.FormatMetadata is not null)
            {
                referenceNode.FormatMetadata = inline.FormatMetadata;
            }

            return referenceNode;
        }

        if (inline is ImageInlineDraft image)
        {
            var imageStart = _textLength;
            AppendTextToArena(ObjectReplacementCharacter.AsMemory());
            var imageNode = new ImageSnapshotNode(
                image.Kind,
                imageStart,
                1,
                SnapshotNode.EmptyChildren,
                image.ImageData,
                image.ImageMimeType,
                image.Width,
                image.Height,
                image.ElementFormatting,
                image.AltText,
                image.SourceUri,
                default(PixelHolder));
            if (image.FormatMetadata is not null)
            {
                imageNode.FormatMetadata = image.FormatMetadata;
            }

            if (image.CustomData is not null)
            {
                imageNode.CustomData = image.CustomData;
            }

            return imageNode;
        }

        // A container inline's length is the amount of text its children add to the arena, so it
        // is measured from the arena length before and after they are built.
        var childStart = _textLength;
        SnapshotNodeChildren children;
        if (!inline.IsContainerNode)
        {
            children = SnapshotNode.EmptyChildren;
        }
        else
        {
            var childNodes = new SnapshotNode[inline.Inlines.Count];
            for (var index = 0; index < inline.Inlines.Count; index++)
            {
                childNodes[index] = CreateInlineSnapshotNode(inline.Inlines[index]);
            }

            children = new SnapshotNodeChildren(childNodes, childNodes.Length);
        }

        var length = _textLength - childStart;
        if (inline is HyperlinkInlineDraft hyperlink)
        {
            var hyperlinkNode = new HyperlinkSnapshotNode(
                childStart,
                length,
                inline.Formatting,
                children,
                hyperlink.NavigateUri ?? string.Empty,
                hyperlink.Title,
                inline.ElementFormatting);
            if (inline.FormatMetadata is not null)
            {
                hyperlinkNode.FormatMetadata = inline.FormatMetadata;
            }

            if (inline.CustomData is not null)
            {
                hyperlinkNode.CustomData = inline.CustomData;
            }

            return hyperlinkNode;
        }

        // An empty custom inline can ask for U+FFFC so that it takes up one character position in
        // the arena.
        if (length == 0 && inline is CustomInlineDraft { InsertObjectReplacementCharacter: true })
        {
            AppendTextToArena(ObjectReplacementCharacter.AsMemory());
            length = 1;
        }

        var node = new InlineSnapshotNode(inline.Kind, childStart, length, inline.Formatting, children, inline.ElementFormatting);
        if (inline.FormatMetadata is not null)
        {
            node.FormatMetadata = inline.FormatMetadata;
        }

        if (inline.CustomData is not null)
        {
            node.CustomData = inline.CustomData;
        }

        return node;
    }
}
