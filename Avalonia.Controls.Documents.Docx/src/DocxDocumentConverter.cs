/*
 * Holds the converter's shared state and helper types. The constructor fixes the package and
 * options and creates the root builder and the sink that writes to it. The other fields are state
 * filled while a document is read: style and numbering registries, table-style caches, list
 * nesting, footnote ordinals, and page-band caches keyed by part and by rule. _builder is swapped
 * while footnotes and page bands are read, and DocumentInlineSink reads it on every call, so
 * inlines always reach the builder currently in use. InlineCollector is the second IInlineSink,
 * used to gather a hyperlink's children.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Docx;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FootnoteNumberFormat = Avalonia.Controls.Documents.FootnoteNumberFormat;
using PageBandRole = Avalonia.Controls.Documents.PageBandRole;
using PageBandRule = Avalonia.Controls.Documents.PageBandRule;
using Thickness = Avalonia.Thickness;

/// <summary>
/// Streams a <see cref="WordprocessingDocument"/> body through
/// <see cref="DocumentSnapshotBuilder"/>.
///
/// This file carries the class declaration, constants, fields, constructor
/// and the nested helper types; body-element handling lives in the
/// BodyReader.* partials.
/// </summary>
internal sealed partial class DocxDocumentConverter
{
    /// <summary>
    /// Extension-namespace identifier used for the extended attributes the
    /// converter reads from section, table and row properties.
    /// </summary>
    private const string AvaloniaDocxExtensionNamespaceUri = "urn:avalonia:docx";

    /// <summary>
    /// Marks a section's <c>w:sectPr</c> as a section container that is kept
    /// as its own section.
    /// </summary>
    private const string PreserveSectionContainerAttribute = "preserve-section-container";

    /// <summary>
    /// Marks a paragraph whose section mark is only a section boundary.
    /// </summary>
    private const string SectionBreakBoundaryAttribute = "section-break-boundary";

    /// <summary>
    /// The table's spacing above, in extended-attribute form. Together with the
    /// other three <c>table-margin-*</c> attributes this gives the table's margins
    /// in twips.
    /// </summary>
    private const string TableMarginTopTwipsAttribute = "table-margin-top-twips";

    /// <summary>See <see cref="TableMarginTopTwipsAttribute"/>.</summary>
    private const string TableMarginLeftTwipsAttribute = "table-margin-left-twips";

    /// <summary>See <see cref="TableMarginTopTwipsAttribute"/>.</summary>
    private const string TableMarginRightTwipsAttribute = "table-margin-right-twips";

    /// <summary>See <see cref="TableMarginTopTwipsAttribute"/>.</summary>
    private const string TableMarginBottomTwipsAttribute = "table-margin-bottom-twips";

    /// <summary>
    /// Column definitions in extended-attribute form: one
    /// <c>&lt;gridUnit&gt;:&lt;value&gt;</c> token per column, in grid order
    /// (<c>star:2;star:1;auto:1;px:120</c>).
    /// </summary>
    private const string TableColumnDefinitionsAttribute = "table-column-definitions";

    /// <summary>
    /// Row background as a decimal unsigned ARGB integer, read by ReadRowBackgroundArgb.
    /// </summary>
    private const string TableRowBackgroundArgbAttribute = "table-row-background-argb";

    private readonly WordprocessingDocument _document;
    /// <summary>
    /// Not readonly, because footnote and page-band reading replace it temporarily and then restore
    /// it.
    /// </summary>
    private DocumentSnapshotBuilder _builder;
    /// <summary>
    /// Created once in the constructor. It forwards to _builder on every call, so it follows every
    /// swap.
    /// </summary>
    private readonly IInlineSink _inlineSink;
    /// <summary>
    /// The single empty page band shared by every suppressing reference, published the first time
    /// one is needed.
    /// </summary>
    private Guid? _sharedEmptyPageBand;
    /// <summary>
    /// Set once the document-wide header and footer references are configured; after that,
    /// PublishSectionPageBands sets per-section references.
    /// </summary>
    private bool _hasSectionPageBandReferenceConfiguration;
    private FontResolver? _fonts;
    private CancellationToken _cancellationToken;
    private Dictionary<int, NumberingDefinition>? _numberingRegistry;
    /// <summary>
    /// Built on first use by EnsureTableStyles and keyed case-insensitively by style id. The parent
    /// map links each table style to its basedOn id.
    /// </summary>
    private Dictionary<string, TableStyleFormatting>? _tableStyles;
    private Dictionary<string, string?>? _tableStyleParents;
    private string? _defaultTableStyleId;
    /// <summary>
    /// Table context for the rows being read. ReadTable saves and restores both this and the merge
    /// map around nested tables.
    /// </summary>
    private string? _activeTableStyleId;
    /// <summary>
    /// True while a list is open in the current builder.
    /// </summary>
    private bool _listOpen;
    private bool _preserveFinalSection;
    private bool _hasFinalSectionProperties;
    private readonly DocumentSerializerOptions _options;
    private Dictionary<int, Footnote>? _footnoteRegistry;
    private FootnoteNumberFormat _footnoteNumberFormat;
    private TableMergeInfo? _activeTableMerges;
    /// <summary>
    /// Caches the band reference of each published header or footer part, so each part is published
    /// only once.
    /// </summary>
    private readonly Dictionary<OpenXmlPart, Guid> _pageBandReferencesByPart = new();
    /// <summary>
    /// Header and footer parts keyed by header flag and rule, accumulated across sections and never
    /// cleared.
    /// </summary>
    private readonly Dictionary<(bool IsHeader, PageBandRule Rule), OpenXmlPart> _pageBandPartsByRule = new();
    /// <summary>
    /// Document-wide band references by role and rule, set by ApplyPageBandReferenceConfiguration.
    /// </summary>
    private readonly Dictionary<(PageBandRole Role, PageBandRule Rule), Guid> _pageBandReferences = new();
    private readonly StyleResolver _styles = new();
    /// <summary>
    /// Five entries cover the most that CollectInlineWrappers can write: subscript or superscript,
    /// then underline, italic, bold and a span.
    /// </summary>
    private readonly InlineWrapper[] _wrapperBuffer = new InlineWrapper[5];

    // List-walking state. _activeListNumId names the list currently open
    // in the snapshot builder; _activeListLevel is the OOXML 0-based
    // nesting level of the most recent list item (-1 when no list is
    // open).
    private int _activeListNumId = -1;
    private int _activeListLevel = -1;
    /// <summary>
    /// Maps a footnote's w:id to its 1-based ordinal; the list keeps the ids in first-reference
    /// order for EmitFootnotes.
    /// </summary>
    private readonly Dictionary<int, int> _footnoteIndexByFootnoteId = new();
    private readonly List<int> _footnoteRegistrationOrder = new();

    /// <summary>
    /// This order makes header bands publish before footer bands.
    /// </summary>
    private static readonly PageBandRole[] s_pageBandRoles =
    {
        PageBandRole.Header,
        PageBandRole.Footer,
    };

    public DocxDocumentConverter(WordprocessingDocument document, DocumentSerializerOptions? options = null)
    {
        // A null document throws. Missing options get defaults, and the root builder is created
        // without a node kind, unlike the footnote and page-band builders.
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _options = options ?? new DocumentSerializerOptions();
        _builder = DocumentSnapshotBuilder.Create();
        _inlineSink = new DocumentInlineSink(this);
    }

    private readonly record struct SectionGeometry(
        int? PageWidthTwips,
        int? PageHeightTwips,
        int? Top,
        int? Bottom,
        int? Left,
        int? Right,
        int? Header,
        int? Footer,
        int? Gutter,
        bool? OrientLandscape)
    {
        /// <summary>
        /// True when any geometry value is present, even if it is only header, footer, gutter or
        /// orientation.
        /// </summary>
        public bool HasAny =>
            PageWidthTwips is not null ||
            PageHeightTwips is not null ||
            Top is not null ||
            Bottom is not null ||
            Left is not null ||
            Right is not null ||
            Header is not null ||
            Footer is not null ||
            Gutter is not null ||
            OrientLandscape is not null;

        /// <summary>
        /// Missing sides become 0; present sides are converted from twips.
        /// </summary>
        public Thickness ToPadding() =>
            new(
                Left is null ? 0 : DocxFormatConverter.TwipsToPoints(Left.Value),
                Top is null ? 0 : DocxFormatConverter.TwipsToPoints(Top.Value),
                Right is null ? 0 : DocxFormatConverter.TwipsToPoints(Right.Value),
                Bottom is null ? 0 : DocxFormatConverter.TwipsToPoints(Bottom.Value));
    }

    private readonly record struct ResolvedRunFormatting(
        InlineFormatting Formatting,
        TextElementFormatting ElementFormatting,
        GetEmptyBandId? Metadata);

    /// <summary>
    /// Entry for one numbering instance. Id holds the abstractNumId the instance refers to, not the
    /// instance's own numId. Levels is the abstract definition's level map, and Overrides is null
    /// when the instance has no level overrides.
    /// </summary>
    private sealed class NumberingDefinition
    {
        public NumberingDefinition(
            int id,
            Dictionary<int, DocxNumberingLevelDefinition> levels,
            DocxLevelOverride[]? overrides)
        {
            Id = id;
            Levels = levels;
            Overrides = overrides;
        }

        public int Id { get; }

        public Dictionary<int, DocxNumberingLevelDefinition> Levels { get; }

        public DocxLevelOverride[]? Overrides { get; }
    }

    /// <summary>
    /// Receives inline output: DocumentInlineSink writes into the current builder, and
    /// InlineCollector keeps a list.
    /// </summary>
    private interface IInlineSink
    {
        void AddInline(InlineDraft inline);

        void AddText(string text);

        /// <summary>
        /// wrappers is scoped because it points into the converter's reused buffer, so
        /// implementations must not keep it beyond the call.
        /// </summary>
        void AddRun(string text, scoped ReadOnlySpan<InlineWrapper> wrappers, GetEmptyBandId? metadata);

        void AddPageBreak();
    }

    /// <summary>
    /// Writes inlines straight into the converter's current snapshot builder.
    /// </summary>
    private sealed class DocumentInlineSink : IInlineSink
    {
        private readonly DocxDocumentConverter _owner;

        public DocumentInlineSink(DocxDocumentConverter owner)
        {
            _owner = owner;
        }

        public void AddInline(InlineDraft inline)
        {
            _owner._builder.AddInline(inline);
        }

        public void AddText(string text)
        {
            _owner._builder.AddText(text);
        }

        public void AddRun(string text, scoped ReadOnlySpan<InlineWrapper> wrappers, GetEmptyBandId? metadata)
        {
            // A run with both metadata and wrappers is built as one wrapped inline. Otherwise the
            // builder receives the text with default formatting and the wrappers as they are.
            if (metadata is not null && wrappers.Length > 0)
            {
                _owner._builder.AddInline(CreateWrappedRunInline(text, metadata, wrappers));
                return;
            }

            _owner._builder.AddRun(text.AsMemory(), InlineFormatting.Default, default(TextElementFormatting), wrappers, metadata);
        }

        public void AddPageBreak()
        {
            _owner._builder.AddPageBreak();
        }
    }

    /// <summary>
    /// Collects inlines into a list, e.g. the children of a hyperlink.
    /// </summary>
    private sealed class InlineCollector : IInlineSink
    {
        private readonly List<InlineDraft> _inlines = new();

        public List<InlineDraft> Inlines => _inlines;

        public void AddInline(InlineDraft inline)
        {
            _inlines.Add(inline);
        }

        public void AddText(string text)
        {
            // Plain text added to a collector, such as a tab, becomes a run draft with default
            // formatting.
            _inlines.Add(new RunInlineDraft(text, default(InlineFormatting), default(TextElementFormatting)));
        }

        public void AddRun(string text, scoped ReadOnlySpan<InlineWrapper> wrappers, GetEmptyBandId? metadata)
        {
            // Every run becomes a wrapped inline, whether or not it has wrappers or metadata.
            _inlines.Add(CreateWrappedRunInline(text, metadata, wrappers));
        }

        public void AddPageBreak()
        {
            // A page break inside collected content becomes a line-break draft.
            _inlines.Add(new LineBreakInlineDraft(true));
        }
    }

    /// <summary>
    /// Spans holds the column and row span of each origin cell; CoveredCells lists vertical-merge
    /// continuation cells, which produce no builder cell.
    /// </summary>
    private sealed class TableMergeInfo
    {
        public readonly Dictionary<TableCell, (int ColumnSpan, int RowSpan)> Spans = new();

        public readonly HashSet<TableCell> CoveredCells = new();
    }

    /// <summary>
    /// WidthDip is already converted from sz; IsDefaultAuto marks the plain single/auto border.
    /// </summary>
    private readonly record struct ParsedBorderSide(double WidthDip, uint? ColorArgb, bool IsDefaultAuto);

    /// <summary>
    /// HasBorders tells whether the outer border values are set; a zero inside width means there is
    /// no inside border on that axis.
    /// </summary>
    private readonly record struct TableStyleFormatting(
        Thickness? BorderThickness,
        uint? BorderBrushArgb,
        int[]? DefaultCellMarginTwips,
        bool HasBorders,
        double InsideHorizontalWidth,
        double InsideVerticalWidth,
        uint? InsideBorderArgb);

    private readonly record struct TableInteriorBorders(
        double InsideHorizontalWidth,
        double InsideVerticalWidth,
        uint ColorArgb)
    {
        /// <summary>
        /// True when either axis has a visible width.
        /// </summary>
        public bool HasAny => InsideHorizontalWidth > 0 || InsideVerticalWidth > 0;
    }
}
