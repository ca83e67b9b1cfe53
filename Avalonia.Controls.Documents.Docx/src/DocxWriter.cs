/*
 * Converts a DocumentSnapshot into a WordprocessingML package with the Open XML SDK and copies the
 * finished package to the caller's stream. Serialize makes one pass in a fixed order: it counts
 * root sections, precomputes table content widths, numbers footnotes, writes the body blocks, then
 * writes the footnotes part, the settings part and finally the body's section properties. The
 * block writers share mutable state on the instance. _container is the element new blocks are
 * appended to, and _effectiveBandsCache carries the previous section's header and footer choice
 * into the next section. Counters and caches hand out numbering ids and drawing ids, and
 * deduplicate image and header/footer parts. Formatting is mapped through DocxFormatConverter, and
 * a few values with no element of their own are stored as attributes in a private namespace.
 */
#region Using Directives

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Docx;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using OXML = DocumentFormat.OpenXml.Drawing;
using Pic = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

#endregion

internal sealed partial class DocxWriter
{
    /// <summary>
    /// Namespace URI and prefix of the private attributes this writer sets on sectPr, tblPr and tr
    /// elements. The constants below are the local names written under that prefix.
    /// </summary>
    private const string AcdNamespaceUri = "urn:avalonia:docx";
    private const string AcdPrefix = "acd";
    /// <summary>
    /// Set to "1" on the body sectPr only when there is exactly one root section and
    /// PreserveUnmappedFormatting is on.
    /// </summary>
    private const string PreserveSectionContainerAttributeName = "preserve-section-container";
    /// <summary>
    /// Set to "1" on the sectPr inside each section-break paragraph when PreserveUnmappedFormatting
    /// is on.
    /// </summary>
    private const string SectionBreakBoundaryAttributeName = "section-break-boundary";
    /// <summary>
    /// The four table margin attributes hold twips, one per side. They are written only with
    /// PreserveUnmappedFormatting, and only when the converted value is non-zero.
    /// </summary>
    private const string TableMarginTopTwipsAttributeName = "table-margin-top-twips";
    private const string TableMarginLeftTwipsAttributeName = "table-margin-left-twips";
    private const string TableMarginRightTwipsAttributeName = "table-margin-right-twips";
    private const string TableMarginBottomTwipsAttributeName = "table-margin-bottom-twips";
    /// <summary>
    /// Holds the semicolon-separated "unit:value" list built by SetColumnDefinitions.
    /// </summary>
    private const string TableColumnDefinitionsAttributeName = "table-column-definitions";
    /// <summary>
    /// Holds the row background as the invariant decimal form of the ARGB uint. It is set on every
    /// row whose TextElementFormatting has a background.
    /// </summary>
    private const string TableRowBackgroundArgbAttributeName = "table-row-background-argb";
    /// <summary>
    /// URI placed on GraphicData so that readers know the graphic holds a DrawingML picture.
    /// </summary>
    private const string DrawingPictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";
    /// <summary>
    /// Used by ResolveFallbackContentWidth as the page width when the document gives none, and as a
    /// cap on an unfixed document width. DefaultContentWidthDips is the last-resort writable width
    /// for table sizing.
    /// </summary>
    private const double DefaultPageWidthDips = 793.7007874015749;
    private const double DefaultContentWidthDips = 601.7007874015749;

    /// <summary>
    /// The roles walked by ResolveEffectiveBands. Each role fills its own three fields of
    /// EffectiveBands.
    /// </summary>
    private static readonly PageBandRole[] PageBandRoles =
    [
        PageBandRole.Header,
        PageBandRole.Footer
    ];

    /// <summary>
    /// The order in which header and footer references are appended to each sectPr: the first-page
    /// pair, then the even-page pair, then the default pair. WriteHeaderFooterReferences loops over
    /// this table, so reordering it changes the order of the emitted XML elements.
    /// </summary>
    private static readonly (PageBandRole Role, PageBandRule Rule)[] PageBandSlots =
    [
        (PageBandRole.Header, PageBandRule.FirstPage),
        (PageBandRole.Footer, PageBandRule.FirstPage),
        (PageBandRole.Header, PageBandRule.EvenPages),
        (PageBandRole.Footer, PageBandRule.EvenPages),
        (PageBandRole.Header, PageBandRule.Default),
        (PageBandRole.Footer, PageBandRule.Default)
    ];

    /// <summary>
    /// The encodings BoundedImageEncoder.TryEncode may produce for this writer, with Png passed as
    /// its default. GetDocxImagePartTypeInfo maps each of these to an image part type.
    /// </summary>
    private static readonly BoundedImageEncoding[] SupportedImageEncodings =
    [
        BoundedImageEncoding.Png,
        BoundedImageEncoding.Jpeg,
        BoundedImageEncoding.Gif,
        BoundedImageEncoding.Bmp,
        BoundedImageEncoding.Tiff
    ];

    /// <summary>
    /// Never null after construction; a null argument is replaced by default options.
    /// </summary>
    private readonly DocumentSerializerOptions _options;
    /// <summary>
    /// _document, _mainPart and _body are assigned at the start of Serialize. Helpers dereference
    /// _mainPart and _container with "!", so they may run only inside Serialize.
    /// </summary>
    private WordprocessingDocument? _document;
    private MainDocumentPart? _mainPart;
    private W.Body? _body;
    /// <summary>
    /// The element WriteParagraph, WriteTable, WriteList and the section boundaries append to.
    /// WriteChildren swaps it temporarily while it writes footnote, header and footer content.
    /// </summary>
    private OpenXmlCompositeElement? _container;
    /// <summary>
    /// Maps a snapshot footnote NoteId to its OOXML footnote id, numbered from 1 in first-seen
    /// order. It stays null when the snapshot has no footnotes.
    /// </summary>
    private Dictionary<int, int>? _footnoteOrdinals;
    /// <summary>
    /// Created by the first list written. Abstract ids start at 0 and instance ids start at 1;
    /// every WriteListTo call consumes one of each.
    /// </summary>
    private NumberingDefinitionsPart? _numberingPart;
    private int _nextNumId = 1;
    private int _nextAbstractNumId;
    /// <summary>
    /// Blank header and footer parts used to clear a band inherited from the previous section. Each
    /// is created at most once and then reused.
    /// </summary>
    private string? _emptyHeaderPartId;
    private string? _emptyFooterPartId;
    /// <summary>
    /// Relationship ids keyed by index into snapshot.PageBands. A band referenced by several
    /// sections therefore produces only one part.
    /// </summary>
    private readonly Dictionary<int, string> _headerPartIds = new();
    private readonly Dictionary<int, string> _footerPartIds = new();
    /// <summary>
    /// Available width for each table node, filled by PrepareTableContentWidths before any block is
    /// written. It is read by ResolveTableWidthDip.
    /// </summary>
    private Dictionary<SnapshotNode, double>? _tableContentWidths;
    /// <summary>
    /// Formatting of a list that has padding, held until WriteListParagraph writes that list's
    /// first paragraph and then cleared.
    /// </summary>
    private BlockFormatting? _pendingListFormatting;
    /// <summary>
    /// Stored by Serialize so that methods without a token parameter can check for cancellation.
    /// </summary>
    private CancellationToken _cancellationToken;
    /// <summary>
    /// The resolved bands of the most recently written section. The next call to
    /// WriteHeaderFooterReferences compares against it to decide which bands must be cleared
    /// explicitly.
    /// </summary>
    private EffectiveBands? _effectiveBandsCache;
    /// <summary>
    /// Image relationship ids keyed by content type plus a SHA-256 of the encoded bytes, so
    /// identical images share one part.
    /// </summary>
    private Dictionary<string, string>? _imageRelationshipIds;
    /// <summary>
    /// Next docPr id. It starts at 1 and grows by one per written image.
    /// </summary>
    private uint _nextDocPropertyId = 1u;
    /// <summary>
    /// Formatting passed from WriteInlineChildren to WriteHyperlink and WriteHyperlinkContent
    /// through the instance rather than as parameters. It is overwritten just before each hyperlink
    /// is written.
    /// </summary>
    private InlineFormatting _inheritedInlineFormatting;
    private TextElementFormatting _inheritedTextElementFormatting;

    public DocxWriter(DocumentSerializerOptions? options = null)
    {
        _options = options ?? new DocumentSerializerOptions();
    }

    /// <summary>
    /// Checks the token stored by Serialize. Used by the list and table writers, which take no
    /// token parameter.
    /// </summary>
    private void ThrowIfCancellationRequested() => _cancellationToken.ThrowIfCancellationRequested();

    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        _cancellationToken = cancellationToken;
        // The package is built in memory and copied only after both saves. If cancellation or an
        // exception stops the work earlier, nothing reaches the caller's stream.
        using var memoryStream = new MemoryStream();
        using var document = WordprocessingDocument.Create(memoryStream, WordprocessingDocumentType.Document, false);
        _document = document;
        _mainPart = document.AddMainDocumentPart();
        _mainPart.Document = new W.Document();
        _body = new W.Body();
        _container = _body;
        _mainPart.Document.Append(_body);

        // More than one Section directly under the root switches WriteBlocks to section-wrapped
        // output. With zero or one section, sections are ordinary containers that
        // EnumerateBlockNodes walks through.
        var rootSectionCount = CountSections(snapshot.Root);
        var hasMultipleSections = rootSectionCount > 1;
        // Widths and ordinals must exist before WriteBlocks runs. Tables look up their prepared
        // width, and footnote references look up their ordinal, while blocks are being written.
        PrepareTableContentWidths(snapshot);
        CollectFootnoteOrdinals(snapshot);
        WriteBlocks(snapshot, cancellationToken, hasMultipleSections);
        // The footnotes part is written after the body because footnote content goes through
        // WriteChildren, which temporarily redirects _container; the ordinals it uses were fixed
        // beforehand.
        WriteFootnotesPart(snapshot, cancellationToken);
        WriteSettings(snapshot);

        // The last root Section supplies the final body section properties.
        SnapshotNode? finalSection = null;
        // With a single section, finalSection stays null and the body section properties are built
        // from document-wide page setup and bands.
        if (hasMultipleSections)
        {
            var rootCount = snapshot.Root.Children.Count;
            for (var i = rootCount - 1; i >= 0; i--)
            {
                if (snapshot.Root.Children[i].Kind == TextDocumentNodeKind.Section)
                {
                    finalSection = snapshot.Root.Children[i];
                    break;
                }
            }
        }
        // The third argument is true only for exactly one root section with
        // PreserveUnmappedFormatting on. This runs after WriteBlocks, so the header/footer
        // comparison sees the last section boundary's cache.
        WriteDocumentSectionProperties(
            snapshot,
            rootSectionCount > 0,
            rootSectionCount == 1 && _options.PreserveUnmappedFormatting,
            finalSection,
            cancellationToken);

        _mainPart.Document.Save();
        document.Save();

        // Rewinds the memory stream before copying. The target stream receives the bytes from its
        // own current position onward.
        memoryStream.Position = 0;
        memoryStream.CopyTo(stream);
    }

    /// <summary>
    /// Builds the body-level sectPr that describes the last section, or the whole document when
    /// there are no multiple sections. It takes the section's own page setup when the final section
    /// has one; otherwise it uses body metadata and document formatting. It appends nothing when no
    /// source has anything to say.
    /// </summary>
    private void WriteDocumentSectionProperties(
        DocumentSnapshot snapshot,
        bool hasSections,
        bool preserveSectionContainer,
        SnapshotNode? finalSection,
        CancellationToken cancellationToken)
    {
        var document = snapshot.DocumentFormatting;
        var fallback = snapshot.Root.FormatMetadata as BodySectionMetadata;
        // A page dimension counts only when it is marked fixed and has a positive value.
        var hasFixedPageSize =
            document.IsPageWidthFixed && document.PageWidth is > 0d ||
            document.IsPageHeightFixed && document.PageHeight is > 0d;
        // True when the final section has SectionMetadata or a non-empty PageSetup; that case goes
        // through ResolveSectionGeometry instead of the fallback path below.
        var hasFinalPageSetup = finalSection is not null &&
                                (finalSection.FormatMetadata is SectionMetadata ||
                                 finalSection is SectionSnapshotNode { PageSetup.IsEmpty: false });
        // For a real final section, this asks whether it uses a first-page band, allowing
        // document-level bands only when it is also the first root child. Without one, any
        // first-page band in the document turns on titlePg.
        var emitTitlePage = finalSection is not null
            ? UsesFirstPageBand(snapshot, finalSection, IsFirstRootChild(snapshot, finalSection))
            : HasPageBand(snapshot, PageBandRule.FirstPage);
        var hasPageBands = snapshot.PageBands.Count > 0;
        // If there are no margins, sizes, sections, bands, title page or section page setup, the
        // body gets no sectPr at all.
        if (!document.PagePadding.HasValue &&
            !hasFixedPageSize &&
            fallback is null &&
            !hasSections &&
            !hasPageBands &&
            !emitTitlePage &&
            !hasFinalPageSetup)
        {
            return;
        }

        var sectionProperties = new W.SectionProperties();
        // The attribute is not an element child, so it does not affect the HasChildren check
        // below.
        if (preserveSectionContainer)
        {
            sectionProperties.SetAttribute(new OpenXmlAttribute(
                AcdPrefix, PreserveSectionContainerAttributeName, AcdNamespaceUri, "1"));
        }

        // Fallback to document-level first-page bands is allowed when there is no final section,
        // or when the final section is also the first root child.
        WriteHeaderFooterReferences(
            sectionProperties,
            snapshot,
            finalSection,
            finalSection is null || IsFirstRootChild(snapshot, finalSection),
            cancellationToken);

        // Read before geometry is appended; afterwards HasChildren would also count pgMar and
        // pgSz. A true value means at least one header or footer reference was written.
        var hasHeaderFooterReferences = sectionProperties.HasChildren;
        // The section's own geometry path. It returns early, so the body-metadata and padding code
        // below runs only without section page setup.
        if (hasFinalPageSetup)
        {
            var finalGeometry = ResolveSectionGeometry(snapshot, finalSection!, isFinal: true);
            var hasGeometry = AppendPageGeometry(sectionProperties, in finalGeometry);
            AddTitlePage(sectionProperties, emitTitlePage);

            // Even an empty sectPr is kept when there are sections, references or a title page, so
            // that those settings reach the body.
            if (hasGeometry || hasSections || hasHeaderFooterReferences || emitTitlePage)
                _body!.Append(sectionProperties);
            return;
        }

        // Margins come from BodySectionMetadata, which already holds twips, or, only when that
        // metadata is absent, from document PagePadding converted from DIPs.
        var pageMargin = new W.PageMargin();
        var hasMargin = false;
        if (fallback is not null)
        {
            if (fallback.Top is { } marginTop) { pageMargin.Top = marginTop; hasMargin = true; }
            if (fallback.Bottom is { } marginBottom) { pageMargin.Bottom = marginBottom; hasMargin = true; }
            // Top and Bottom are signed ints on pgMar, while the other margin properties are
            // unsigned. Those values pass through a ushort cast before widening to uint.
            if (fallback.Left is { } marginLeft) { pageMargin.Left = (uint)(ushort)marginLeft; hasMargin = true; }
            if (fallback.Right is { } marginRight) { pageMargin.Right = (uint)(ushort)marginRight; hasMargin = true; }
            if (fallback.Header is { } marginHeader) { pageMargin.Header = (uint)(ushort)marginHeader; hasMargin = true; }
            if (fallback.Footer is { } marginFooter) { pageMargin.Footer = (uint)(ushort)marginFooter; hasMargin = true; }
            if (fallback.Gutter is { } marginGutter) { pageMargin.Gutter = (uint)(ushort)marginGutter; hasMargin = true; }
        }
        else if (document.PagePadding is { } pagePadding)
        {
            pageMargin.Top = DocxFormatConverter.ToTwips(pagePadding.Top);
            pageMargin.Bottom = DocxFormatConverter.ToTwips(pagePadding.Bottom);
            pageMargin.Left = (uint)(ushort)DocxFormatConverter.ToTwips(pagePadding.Left);
            pageMargin.Right = (uint)(ushort)DocxFormatConverter.ToTwips(pagePadding.Right);
            hasMargin = true;
        }

        if (hasMargin)
            sectionProperties.Append(pageMargin);

        // A dimension is written only when the document marks it fixed. Positive body-metadata
        // twips win over the DIP value, and non-positive values of either are ignored.
        var pageSize = new W.PageSize();
        var hasPageSize = false;
        if (document.IsPageWidthFixed)
        {
            if (fallback?.PageWidthTwips is { } fallbackWidth && fallbackWidth > 0)
            {
                pageSize.Width = (uint)fallbackWidth;
                hasPageSize = true;
            }
            else if (document.PageWidth is { } pageWidth && pageWidth > 0)
            {
                pageSize.Width = (uint)DocxFormatConverter.ToTwips(pageWidth);
                hasPageSize = true;
            }
        }
        if (document.IsPageHeightFixed)
        {
            if (fallback?.PageHeightTwips is { } fallbackHeight && fallbackHeight > 0)
            {
                pageSize.Height = (uint)fallbackHeight;
                hasPageSize = true;
            }
            else if (document.PageHeight is { } pageHeight && pageHeight > 0)
            {
                pageSize.Height = (uint)DocxFormatConverter.ToTwips(pageHeight);
                hasPageSize = true;
            }
        }
        // Orientation comes only from body metadata and is written only together with a size.
        if (hasPageSize)
        {
            if (fallback?.OrientLandscape is { } orient)
                pageSize.Orient = orient
                    ? W.PageOrientationValues.Landscape
                    : W.PageOrientationValues.Portrait;
            sectionProperties.Append(pageSize);
        }

        AddTitlePage(sectionProperties, emitTitlePage);
        // hasSections alone is enough to keep the sectPr, so a document with root sections always
        // ends with a body sectPr.
        if (hasMargin || hasPageSize || hasSections || hasHeaderFooterReferences || emitTitlePage)
            _body!.Append(sectionProperties);
    }

    /// <summary>
    /// Merges up to four sources into one page geometry in twips. For a non-final section, fallback
    /// is null and document is default, so only the section's own metadata and page setup count.
    /// The final section may also inherit from body metadata and document formatting.
    /// </summary>
    private static ResolvedSectionGeometry ResolveSectionGeometry(
        DocumentSnapshot snapshot,
        SnapshotNode section,
        bool isFinal)
    {
        var metadata = section.FormatMetadata as SectionMetadata;
        var setup = (section as SectionSnapshotNode)?.PageSetup ?? default;
        var fallback = isFinal ? snapshot.Root.FormatMetadata as BodySectionMetadata : null;
        var document = isFinal ? snapshot.DocumentFormatting : default;
        var padding = setup.PagePadding;
        var documentPadding = document.PagePadding;

        // Section metadata wins, then the section's page setup, then the body
        // metadata and finally the document formatting of the final section.
        var widthTwips = NormalizeTwips(metadata?.PageWidthTwips)
                         ?? ToTwipsOrNull(setup.PageWidth)
                         ?? NormalizeTwips(fallback?.PageWidthTwips)
                         ?? (document.IsPageWidthFixed
                             ? ToTwipsOrNull(document.PageWidth)
                             : null);
        // Example for the final section: no SectionMetadata, a page setup height of 0 and a body
        // PageHeightTwips of 15840. ToTwipsOrNull drops the 0, so NormalizeTwips keeps 15840.
        var heightTwips = NormalizeTwips(metadata?.PageHeightTwips)
                          ?? ToTwipsOrNull(setup.PageHeight)
                          ?? NormalizeTwips(fallback?.PageHeightTwips)
                          ?? (document.IsPageHeightFixed
                              ? ToTwipsOrNull(document.PageHeight)
                              : null);
        // Margins accept zero. ToNonNegativeTwipsOrNull keeps a padding of 0, so a zero page-setup
        // margin overrides body metadata, whereas page sizes require a positive value.
        var top = metadata?.Top
                  ?? ToNonNegativeTwipsOrNull(padding?.Top)
                  ?? fallback?.Top
                  ?? ToNonNegativeTwipsOrNull(documentPadding?.Top);
        var bottom = metadata?.Bottom
                     ?? ToNonNegativeTwipsOrNull(padding?.Bottom)
                     ?? fallback?.Bottom
                     ?? ToNonNegativeTwipsOrNull(documentPadding?.Bottom);
        var left = metadata?.Left
                   ?? ToNonNegativeTwipsOrNull(padding?.Left)
                   ?? fallback?.Left
                   ?? ToNonNegativeTwipsOrNull(documentPadding?.Left);
        var right = metadata?.Right
                    ?? ToNonNegativeTwipsOrNull(padding?.Right)
                    ?? fallback?.Right
                    ?? ToNonNegativeTwipsOrNull(documentPadding?.Right);
        // Header, footer and gutter distances have no page-setup or padding source; only the two
        // metadata objects can supply them.
        var header = metadata?.Header ?? fallback?.Header;
        var footer = metadata?.Footer ?? fallback?.Footer;
        var gutter = metadata?.Gutter ?? fallback?.Gutter;
        // On this path, orientation comes only from section metadata. Body metadata orientation is
        // used only by the non-page-setup branch of WriteDocumentSectionProperties.
        var orient = metadata?.OrientLandscape;

        return new ResolvedSectionGeometry(
            widthTwips, heightTwips,
            top, bottom, left, right, header, footer, gutter, orient);
    }

    /// <summary>
    /// Appends pgMar with whichever margins are set, then pgSz when a positive width or height
    /// exists. It reports whether anything was appended; orientation is written only alongside a
    /// size.
    /// </summary>
    private static bool AppendPageGeometry(W.SectionProperties sectionProperties, in ResolvedSectionGeometry geometry)
    {
        var pageMargin = new W.PageMargin();
        var hasMargin = false;
        if (geometry.Top is { } top)
        {
            pageMargin.Top = top;
            hasMargin = true;
        }

        if (geometry.Bottom is { } bottom)
        {
            pageMargin.Bottom = bottom;
            hasMargin = true;
        }

        if (geometry.Left is { } left)
        {
            // Left, right, header, footer and gutter are unsigned on pgMar, so they pass through
            // ushort before widening to uint.
            pageMargin.Left = (uint)(ushort)left;
            hasMargin = true;
        }

        if (geometry.Right is { } right)
        {
            pageMargin.Right = (uint)(ushort)right;
            hasMargin = true;
        }

        if (geometry.Header is { } header)
        {
            pageMargin.Header = (uint)(ushort)header;
            hasMargin = true;
        }

        if (geometry.Footer is { } footer)
        {
            pageMargin.Footer = (uint)(ushort)footer;
            hasMargin = true;
        }

        if (geometry.Gutter is { } gutter)
        {
            pageMargin.Gutter = (uint)(ushort)gutter;
            hasMargin = true;
        }

        if (hasMargin)
            sectionProperties.Append(pageMargin);

        var pageSize = new W.PageSize();
        var hasSize = false;
        // A width or height of zero or less is skipped, so a pgSz may carry only one dimension.
        if (geometry.WidthTwips is { } width && width > 0)
        {
            pageSize.Width = (uint)width;
            hasSize = true;
        }

        if (geometry.HeightTwips is { } height && height > 0)
        {
            pageSize.Height = (uint)height;
            hasSize = true;
        }

        if (hasSize)
        {
            if (geometry.OrientLandscape is { } orient)
                pageSize.Orient = orient ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait;
            sectionProperties.Append(pageSize);
        }

        // Non-short-circuit OR; both flags are already computed at this point.
        return hasMargin | hasSize;
    }

    /// <summary>
    /// Appends the header and footer references for one section and remembers the resolution for
    /// the next section. A slot is referenced when the section resolves to a band. Otherwise, for
    /// non-first-page slots only, an empty part is referenced if the previous section had a band
    /// there, so the old band does not carry over.
    /// </summary>
    private void WriteHeaderFooterReferences(
        W.SectionProperties sectionProperties,
        DocumentSnapshot snapshot,
        SnapshotNode? section,
        bool allowFallback,
        CancellationToken cancellationToken)
    {
        var resolved = ResolveEffectiveBands(snapshot, section as SectionSnapshotNode, allowFallback);

        foreach (var (role, rule) in PageBandSlots)
        {
            // The resolved value is an index into snapshot.PageBands, or null when this section
            // has no band for the slot.
            var targetIndex = resolved[role, rule];
            var isHeader = role == PageBandRole.Header;

            string? emittedPartId = null;
            if (targetIndex is int index)
            {
                // CreateBandPart reuses the part when the same band index was already written for
                // an earlier section.
                emittedPartId = CreateBandPart(snapshot, index, isHeader, cancellationToken);
            }
            else if (rule != PageBandRule.FirstPage
                     && _effectiveBandsCache is { } previous
                     && previous[role, rule].HasValue)
            {
                // A band used by the previous section must be cleared explicitly.
                emittedPartId = GetEmptyBandId(isHeader);
            }

            if (emittedPartId is null)
                continue;

            // The rule becomes the w:type attribute. Any rule other than FirstPage and EvenPages
            // maps to default.
            var type = rule switch
            {
                PageBandRule.FirstPage => W.HeaderFooterValues.First,
                PageBandRule.EvenPages => W.HeaderFooterValues.Even,
                _ => W.HeaderFooterValues.Default
            };

            if (isHeader)
            {
                sectionProperties.Append(new W.HeaderReference
                {
                    Type = type,
                    Id = emittedPartId
                });
            }
            else
            {
                sectionProperties.Append(new W.FooterReference
                {
                    Type = type,
                    Id = emittedPartId
                });
            }
        }

        // Stored only after every slot has been handled, so the next call compares against this
        // section. Calls run in section order and end with the body's final sectPr.
        _effectiveBandsCache = resolved;
    }

    /// <summary>
    /// titlePg makes readers use the section's first-page references on its first page. It is
    /// appended only when requested.
    /// </summary>
    private static void AddTitlePage(
        W.SectionProperties sectionProperties,
        bool emitTitlePage)
    {
        if (emitTitlePage)
            sectionProperties.Append(new W.TitlePage());
    }

    /// <summary>
    /// Numbers footnotes by first appearance in snapshot.Footnotes. Example: NoteIds 7, 3, 7 give
    /// 7→1 and 3→2; the repeated 7 keeps its ordinal. The dictionary is created only if at least
    /// one footnote exists.
    /// </summary>
    private void CollectFootnoteOrdinals(DocumentSnapshot snapshot)
    {
        foreach (var footnote in snapshot.Footnotes)
        {
            _footnoteOrdinals ??= new Dictionary<int, int>();
            if (!_footnoteOrdinals.ContainsKey(footnote.NoteId))
                _footnoteOrdinals[footnote.NoteId] = _footnoteOrdinals.Count + 1;
        }
    }

    /// <summary>
    /// Writes the footnotes part. It holds the two separator notes, then one footnote per distinct
    /// NoteId in snapshot order, each beginning with a superscript reference mark. It writes
    /// nothing when no ordinals were collected.
    /// </summary>
    private void WriteFootnotesPart(DocumentSnapshot snapshot, CancellationToken cancellationToken)
    {
        if (_footnoteOrdinals is null || _footnoteOrdinals.Count == 0)
            return;

        var footnotesPart = _mainPart!.AddNewPart<FootnotesPart>();
        // Ordinals start at 1, so they never collide with the separator ids -1 and 0 used here.
        footnotesPart.Footnotes = new W.Footnotes(
            new W.Footnote(
                new W.Paragraph(new W.Run(new W.SeparatorMark()))
            )
            {
                Type = W.FootnoteEndnoteValues.Separator,
                Id = -1
            },
            new W.Footnote(
                new W.Paragraph(new W.Run(new W.ContinuationSeparatorMark()))
            )
            {
                Type = W.FootnoteEndnoteValues.ContinuationSeparator,
                Id = 0
            });

        var writtenNoteIds = new HashSet<int>();
        foreach (var footnote in snapshot.Footnotes)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A second footnote with the same NoteId is skipped, since a note with that ordinal is
            // already written.
            if (!_footnoteOrdinals.TryGetValue(footnote.NoteId, out var ordinal) || !writtenNoteIds.Add(footnote.NoteId))
                continue;

            var docxFootnote = new W.Footnote { Id = ordinal };
            // WriteChildren redirects _container to the footnote element, so the note's paragraphs
            // land inside it and not in the body.
            WriteChildren(footnote.Content, footnote.Content.Root, docxFootnote, cancellationToken);
            // The reference mark goes into the first paragraph only. A footnote with no paragraph
            // gets no mark.
            var firstParagraph = docxFootnote.Elements<W.Paragraph>().FirstOrDefault();
            if (firstParagraph is not null)
            {
                var referenceRun = new W.Run(
                    new W.RunProperties(new W.VerticalTextAlignment
                        { Val = W.VerticalPositionValues.Superscript }),
                    new W.FootnoteReferenceMark());
                // Inserted right after pPr so that pPr stays the paragraph's first child. Without
                // pPr, the run becomes the first child.
                var paragraphProperties = firstParagraph.GetFirstChild<W.ParagraphProperties>();
                if (paragraphProperties is not null)
                    firstParagraph.InsertAfter(referenceRun, paragraphProperties);
                else
                    firstParagraph.InsertAt(referenceRun, 0);
            }

            footnotesPart.Footnotes.Append(docxFootnote);
        }

        footnotesPart.Footnotes.Save();
    }

    /// <summary>
    /// Returns the relationship id of the header or footer part for one band, creating and filling
    /// the part on first use. Headers and footers keep separate caches, so the same index can exist
    /// in both.
    /// </summary>
    private string CreateBandPart(
        DocumentSnapshot snapshot,
        int bandIndex,
        bool isHeader,
        CancellationToken cancellationToken)
    {
        var cache = isHeader ? _headerPartIds : _footerPartIds;
        if (cache.TryGetValue(bandIndex, out var existingPartId))
            return existingPartId;

        var bandContent = snapshot.PageBands[bandIndex].Content;
        string partId;
        if (isHeader)
        {
            var part = _mainPart!.AddNewPart<HeaderPart>();
            part.Header = new W.Header();
            // Writes the band's own snapshot content through WriteChildren, which swaps _container
            // to the part's root element for the duration.
            WriteChildren(bandContent, bandContent.Root, part.Header, cancellationToken);
            part.Header.Save();
            partId = _mainPart.GetIdOfPart(part);
        }
        else
        {
            var part = _mainPart!.AddNewPart<FooterPart>();
            part.Footer = new W.Footer();
            WriteChildren(bandContent, bandContent.Root, part.Footer, cancellationToken);
            part.Footer.Save();
            partId = _mainPart.GetIdOfPart(part);
        }

        cache[bandIndex] = partId;
        return partId;
    }

    /// <summary>
    /// Lazily creates one blank header part and one blank footer part, each holding a single empty
    /// paragraph, and returns its id. Every section that needs to clear a band reuses the same
    /// part.
    /// </summary>
    private string GetEmptyBandId(bool isHeader)
    {
        if (isHeader)
        {
            if (_emptyHeaderPartId is null)
            {
                var part = _mainPart!.AddNewPart<HeaderPart>();
                part.Header = new W.Header(new W.Paragraph());
                part.Header.Save();
                _emptyHeaderPartId = _mainPart.GetIdOfPart(part);
            }

            return _emptyHeaderPartId;
        }

        if (_emptyFooterPartId is null)
        {
            var part = _mainPart!.AddNewPart<FooterPart>();
            part.Footer = new W.Footer(new W.Paragraph());
            part.Footer.Save();
            _emptyFooterPartId = _mainPart.GetIdOfPart(part);
        }

        return _emptyFooterPartId;
    }

    /// <summary>
    /// One nullable band index per role and rule; null means no reference for that slot. The
    /// indexer and WithBand map a (role, rule) pair to a field: any rule other than FirstPage and
    /// EvenPages means Default, and any role other than Header means Footer.
    /// </summary>
    private readonly record struct EffectiveBands(
        int? Header,
        int? FirstPageHeader,
        int? EvenPageHeader,
        int? Footer,
        int? FirstPageFooter,
        int? EvenPageFooter)
    {
        public int? this[PageBandRole role, PageBandRule rule] =>
            role switch
            {
                PageBandRole.Header when rule == PageBandRule.FirstPage => FirstPageHeader,
                PageBandRole.Header when rule == PageBandRule.EvenPages => EvenPageHeader,
                PageBandRole.Header => Header,
                PageBandRole.Footer when rule == PageBandRule.FirstPage => FirstPageFooter,
                PageBandRole.Footer when rule == PageBandRule.EvenPages => EvenPageFooter,
                _ => Footer
            };

        /// <summary>
        /// Returns a copy with one field replaced, so a chain of calls builds up the result of
        /// ResolveEffectiveBands.
        /// </summary>
        public EffectiveBands WithBand(PageBandRole role, PageBandRule rule, int? value) =>
            role switch
            {
                PageBandRole.Header when rule == PageBandRule.FirstPage => this with { FirstPageHeader = value },
                PageBandRole.Header when rule == PageBandRule.EvenPages => this with { EvenPageHeader = value },
                PageBandRole.Header => this with { Header = value },
                PageBandRole.Footer when rule == PageBandRule.FirstPage => this with { FirstPageFooter = value },
                PageBandRole.Footer when rule == PageBandRule.EvenPages => this with { EvenPageFooter = value },
                _ => this with { Footer = value }
            };
    }

    /// <summary>
    /// Page size and margins in twips, plus orientation. Each value is null when no source supplied
    /// it, and AppendPageGeometry writes only the non-null ones.
    /// </summary>
    private readonly record struct ResolvedSectionGeometry(
        int? WidthTwips, int? HeightTwips,
        int? Top, int? Bottom, int? Left, int? Right,
        int? Header, int? Footer, int? Gutter, bool? OrientLandscape);

    /// <summary>
    /// Returns the first band in list order that matches both role and rule. Later bands with the
    /// same pair are never found here.
    /// </summary>
    private static int? FindPageBandIndex(DocumentSnapshot snapshot, PageBandRole role, PageBandRule rule)
    {
        for (var i = 0; i < snapshot.PageBands.Count; i++)
        {
            if (snapshot.PageBands[i].Role == role && snapshot.PageBands[i].Rule == rule)
                return i;
        }

        return null;
    }

    /// <summary>
    /// True when either a header or a footer exists for the rule.
    /// </summary>
    private static bool HasPageBand(DocumentSnapshot snapshot, PageBandRule rule) =>
        FindPageBandIndex(snapshot, PageBandRole.Header, rule).HasValue ||
        FindPageBandIndex(snapshot, PageBandRole.Footer, rule).HasValue;

    /// <summary>
    /// Turns a section's band reference Guid into a list index. A null id and an id that
    /// IndexOfPageBand reports as negative both give null, which lets callers fall back with ??.
    /// </summary>
    private static int? ResolveBandIndex(DocumentSnapshot snapshot, Guid? id)
    {
        if (id is not { } bandId)
            return null;

        var index = snapshot.IndexOfPageBand(bandId);
        return index >= 0 ? index : null;
    }

    /// <summary>
    /// Compares by reference with the first root child; an empty root gives false.
    /// </summary>
    private static bool IsFirstRootChild(DocumentSnapshot snapshot, SnapshotNode node) =>
        snapshot.Root.Children.Count > 0 && ReferenceEquals(snapshot.Root.Children[0], node);

    /// <summary>
    /// A section uses first-page bands when its own references include one. A document-level
    /// first-page band counts only when allowFallback is set.
    /// </summary>
    private static bool UsesFirstPageBand(
        DocumentSnapshot snapshot, SnapshotNode? section, bool allowFallback)
    {
        var sectionMarker = section as SectionSnapshotNode;
        return sectionMarker is not null && sectionMarker.PageBandReferences.HasFirstPage ||
               allowFallback && HasPageBand(snapshot, PageBandRule.FirstPage);
    }

    /*
     * Per role: the default band comes from the section's own reference or the
     * document's default band. First-page and even-page bands fall back to the
     * default band and are only resolved when such pages are in use.
     */
    private static EffectiveBands ResolveEffectiveBands(
        DocumentSnapshot snapshot, SectionSnapshotNode? section, bool allowFallback)
    {
        // Example with bands [0 Header Default, 1 Footer Default, 2 Header FirstPage], no section
        // references and allowFallback true: usesFirstPage is true and usesEvenPages is false. The
        // header gets default 0 and first-page 2; the footer gets default 1 and first-page 1,
        // inherited from its default.
        var refs = section?.PageBandReferences ?? default;
        var usesFirstPage = UsesFirstPageBand(snapshot, section, allowFallback);
        // Sections cannot reference even-page bands. Any EvenPages band in the snapshot turns
        // even-page slots on for every section, matching the document-wide evenAndOddHeaders
        // setting.
        var usesEvenPages = HasPageBand(snapshot, PageBandRule.EvenPages);

        var result = default(EffectiveBands);

        foreach (var role in PageBandRoles)
        {
            var defaultBand = ResolveBandIndex(snapshot, refs[role, PageBandRule.Default])
                              ?? FindPageBandIndex(snapshot, role, PageBandRule.Default);

            int? firstPageBand = null;
            if (usesFirstPage)
            {
                // allowFallback limits document-level first-page bands to the first section. Later
                // sections use their own reference or their default band.
                firstPageBand = ResolveBandIndex(snapshot, refs[role, PageBandRule.FirstPage])
                                ?? (allowFallback ? FindPageBandIndex(snapshot, role, PageBandRule.FirstPage) : null)
                                ?? defaultBand;
            }

            int? evenPageBand = null;
            if (usesEvenPages)
            {
                evenPageBand = FindPageBandIndex(snapshot, role, PageBandRule.EvenPages) ?? defaultBand;
            }

            result = result
                .WithBand(role, PageBandRule.Default, defaultBand)
                .WithBand(role, PageBandRule.FirstPage, firstPageBand)
                .WithBand(role, PageBandRule.EvenPages, evenPageBand);
        }

        return result;
    }

    /// <summary>
    /// Adds a settings part only when even/odd headers or a footnote number format is needed. The
    /// existing part or Settings element is reused if present.
    /// </summary>
    private void WriteSettings(DocumentSnapshot snapshot)
    {
        var evenAndOdd = HasPageBand(snapshot, PageBandRule.EvenPages);
        var notes = snapshot.DocumentFormatting.FootnoteNumberFormat;
        if (!evenAndOdd && notes == FootnoteNumberFormat.Unspecified)
            return;

        var settingsPart = _mainPart!.DocumentSettingsPart
                           ?? _mainPart.AddNewPart<DocumentSettingsPart>();
        settingsPart.Settings ??= new W.Settings();

        // evenAndOddHeaders is document-wide and is set exactly when ResolveEffectiveBands turns
        // on even-page slots.
        if (evenAndOdd)
            settingsPart.Settings.Append(new W.EvenAndOddHeaders());
        if (notes != FootnoteNumberFormat.Unspecified)
        {
            settingsPart.Settings.Append(new W.FootnoteDocumentWideProperties(
                new W.NumberingFormat
                {
                    Val = DocxFormatConverter.ToFootnoteNumberFormatValues(notes)
                }));
        }
        settingsPart.Settings.Save();
    }

    /// <summary>
    /// Writes each direct child through WriteBlock into the given container, without descending
    /// through non-block wrappers as EnumerateBlockNodes does. The finally block restores the
    /// previous container even when cancellation or an exception stops the loop.
    /// </summary>
    private void WriteChildren(
        DocumentSnapshot snapshot,
        SnapshotNode parent,
        OpenXmlCompositeElement container,
        CancellationToken cancellationToken)
    {
        var prev = _container;
        _container = container;
        try
        {
            foreach (var child in parent.Children)
            {
                cancellationToken.ThrowIfCancellationRequested();
                WriteBlock(snapshot, child);
            }
        }
        finally
        {
            _container = prev;
        }
    }

    /// <summary>
    /// Chooses between section-wrapped output and a flat walk of every block node under the root.
    /// </summary>
    private void WriteBlocks(DocumentSnapshot snapshot, CancellationToken cancellationToken, bool hasMultipleSections)
    {
        if (hasMultipleSections)
        {
            WriteSectionWrapped(snapshot, cancellationToken);
            return;
        }

        foreach (var child in EnumerateBlockNodes(snapshot.Root))
        {
            cancellationToken.ThrowIfCancellationRequested();
            WriteBlock(snapshot, child);
        }
    }

    /// <summary>
    /// Writes only Section children of the root. After each section except the last, it appends a
    /// boundary paragraph carrying that section's properties.
    /// </summary>
    private void WriteSectionWrapped(
        DocumentSnapshot snapshot,
        CancellationToken cancellationToken)
    {
        var sectionRoots = new List<SnapshotNode>(snapshot.Root.Children.Count);
        var rootChildren = snapshot.Root.Children;
        for (var rootChildIndex = 0; rootChildIndex < rootChildren.Count; rootChildIndex++)
        {
            var child = rootChildren[rootChildIndex];
            if (child.Kind == TextDocumentNodeKind.Section)
                sectionRoots.Add(child);
        }

        // Example with sections A, B and C: A's blocks, A's boundary (allowFallback true), B's
        // blocks, B's boundary, C's blocks. C's properties are written later by
        // WriteDocumentSectionProperties.
        for (var sectionRootIndex = 0; sectionRootIndex < sectionRoots.Count; sectionRootIndex++)
        {
            var section = sectionRoots[sectionRootIndex];
            var sectionChildren = section.Children;
            for (var sectionChildIndex = 0; sectionChildIndex < sectionChildren.Count; sectionChildIndex++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                WriteBlock(snapshot, sectionChildren[sectionChildIndex]);
            }

            // Every section but the last ends in a paragraph that carries its
            // section properties; the last one becomes the body's properties.
            if (sectionRootIndex < sectionRoots.Count - 1)
                WriteSectionBoundary(snapshot, section, _options.PreserveUnmappedFormatting, sectionRootIndex == 0, cancellationToken);
        }
    }

    /// <summary>
    /// Dispatches one block into _container by its kind. Each case uses a guarded type pattern that
    /// compares the kind to a single value.
    /// </summary>
    private void WriteBlock(DocumentSnapshot snapshot, SnapshotNode node)
    {
        switch (node.Kind)
        {
            case TextDocumentNodeKind kList when kList == TextDocumentNodeKind.List:
                WriteList(snapshot, node);
                break;
            case TextDocumentNodeKind kTable when kTable == TextDocumentNodeKind.Table:
                WriteTable(snapshot, node);
                break;
            case TextDocumentNodeKind kParagraph when kParagraph == TextDocumentNodeKind.Paragraph:
                WriteParagraph(snapshot, node);
                break;
            // EnumerateParagraphs yields only Paragraph nodes, so lists or tables nested inside an
            // unexpected block are written as plain paragraphs.
            default:
                // Unexpected block at the body/cell level — descend so we keep
                // emitting its paragraphs rather than dropping everything under it.
                foreach (var fallbackChild in EnumerateParagraphs(node))
                    WriteParagraph(snapshot, fallbackChild);
                break;
        }
    }

    /// <summary>
    /// An OOXML section break is a paragraph whose pPr holds the sectPr describing the section that
    /// ends there. This builds that paragraph, with references, geometry and title page, and
    /// appends it to _container.
    /// </summary>
    private void WriteSectionBoundary(
        DocumentSnapshot snapshot,
        SnapshotNode section,
        bool markBoundary,
        bool allowFallback,
        CancellationToken cancellationToken)
    {
        var paragraph = new W.Paragraph();
        var properties = new W.ParagraphProperties();
        var sectionProperties = new W.SectionProperties();
        if (markBoundary)
        {
            sectionProperties.SetAttribute(new OpenXmlAttribute(
                AcdPrefix, SectionBreakBoundaryAttributeName, AcdNamespaceUri, "1"));
        }

        // Must run in section order, since it compares against and then replaces
        // _effectiveBandsCache.
        WriteHeaderFooterReferences(
            sectionProperties,
            snapshot,
            section,
            allowFallback,
            cancellationToken);
        var geometry = ResolveSectionGeometry(snapshot, section, isFinal: false);
        AppendPageGeometry(sectionProperties, in geometry);
        // Uses the same allowFallback as the references, so titlePg and any first-page reference
        // appear together.
        AddTitlePage(
            sectionProperties,
            UsesFirstPageBand(snapshot, section, allowFallback));

        properties.Append(sectionProperties);
        paragraph.Append(properties);
        _container!.Append(paragraph);
    }

    private void WriteParagraph(DocumentSnapshot snapshot, SnapshotNode node)
    {
        // Emit the paragraph itself even when its content holds no text —
        // an empty paragraph (the blank line between two sentences, an image-only
        // paragraph) is legitimate, and dropping it would collapse the
        // vertical whitespace the source intends.
        var paragraph = new W.Paragraph();

        // Only block nodes carry block formatting; other nodes produce a bare w:p.
        if (node is BlockSnapshotNode blockNode)
        {
            var pm = node.FormatMetadata as ParagraphFormatMetadata;
            var paragraphProperties = DocxFormatConverter.CreateParagraphProperties(
                blockNode.BlockFormatting, node.TextElementFormatting, pm, _options);
            // An empty paragraph keeps its run formatting on the paragraph mark.
            if (node.Length == 0)
            {
                var markProps = DocxFormatConverter.CreateParagraphMarkRunProperties(node.TextElementFormatting);
                if (markProps is not null)
                    paragraphProperties.ParagraphMarkRunProperties = markProps;
            }
            // pPr is appended only when non-empty, and before any run so it is the paragraph's
            // first child.
            if (paragraphProperties.HasChildren)
                paragraph.Append(paragraphProperties);
        }

        // The paragraph's text formatting is passed as the inherited value, so runs without their
        // own font or colour take it through MergeTextElementFormatting. Inline formatting starts
        // empty.
        WriteInlineChildren(snapshot, node, paragraph, default, node.TextElementFormatting);
        _container!.Append(paragraph);
    }

    /// <summary>
    /// Writes a node's inline children into parent: runs, line breaks, nested spans, hyperlinks,
    /// images, page fields and footnote references. Nested spans recurse with their formatting
    /// merged over the inherited values, so the deepest value wins per field.
    /// </summary>
    private void WriteInlineChildren(
        DocumentSnapshot snapshot, SnapshotNode node, OpenXmlCompositeElement parent,
        InlineFormatting hyperlinkInlineFormatting = default,
        TextElementFormatting hyperlinkTextElementFormatting = default)
    {
        foreach (var child in node.Children)
        {
            if (child is HyperlinkSnapshotNode hyperlinkNode)
            {
                // Stashed on the instance because WriteHyperlink takes no formatting parameters. A
                // later hyperlink overwrites these values.
                _inheritedInlineFormatting = hyperlinkInlineFormatting;
                _inheritedTextElementFormatting = hyperlinkTextElementFormatting;
                WriteHyperlink(snapshot, hyperlinkNode, parent);
            }
            else if (child is InlineSnapshotNode inlineNode)
            {
                if (inlineNode.Kind == TextDocumentNodeKind.LineBreak)
                {
                    // A line-break node becomes a run holding a plain w:br, with no run
                    // properties.
                    parent.Append(new W.Run(new W.Break()));
                }
                else if (inlineNode is RunSnapshotNode runNode)
                {
                    WriteRun(snapshot, runNode, parent, hyperlinkInlineFormatting, hyperlinkTextElementFormatting);
                }
                else
                {
                    // Span/Underline/etc. — propagate inherited formatting from the parent inline.
                    var childInlineFormatting = MergeInlineFormatting(hyperlinkInlineFormatting, inlineNode.InlineFormatting);
                    var childTextElementFormatting = MergeTextElementFormatting(hyperlinkTextElementFormatting, inlineNode.TextElementFormatting);
                    WriteInlineChildren(snapshot, inlineNode, parent,
                        childInlineFormatting, childTextElementFormatting);
                }
            }
            else if (child is ImageSnapshotNode imageNode)
            {
                WriteImage(imageNode, parent);
            }
            else if (child is PageNumberFieldSnapshotNode fieldNode)
            {
                // A simple field with PAGE or NUMPAGES. Dirty asks readers to recompute it, since
                // no cached result text is written.
                parent.Append(new W.SimpleField
                {
                    Instruction = fieldNode.FieldKind == PageNumberFieldKind.PageCount ? "NUMPAGES" : "PAGE",
                    Dirty = true
                });
            }
            else if (child is FootnoteReferenceSnapshotNode footnoteReference)
            {
                // A reference whose NoteId has no collected footnote writes nothing.
                if (_footnoteOrdinals is not null && _footnoteOrdinals.TryGetValue(footnoteReference.NoteId, out var ordinal))
                {
                    parent.Append(new W.Run(
                        new W.RunProperties(new W.VerticalTextAlignment
                            { Val = W.VerticalPositionValues.Superscript }),
                        new W.FootnoteReference { Id = ordinal }));
                }
            }
        }
    }

    /// <summary>
    /// Counts only direct Section children of the root; nested sections are not counted.
    /// </summary>
    private static int CountSections(SnapshotNode rootNode)
    {
        var sectionCount = 0;
        var children = rootNode.Children;
        for (var i = 0; i < children.Count; i++)
        {
            if (children[i].Kind == TextDocumentNodeKind.Section)
                sectionCount++;
        }
        return sectionCount;
    }

    /// <summary>
    /// Writes one text run. Empty runs are skipped, formatting is merged with the inherited values,
    /// and text containing line or page break characters is split by WriteRunText.
    /// </summary>
    private void WriteRun(DocumentSnapshot snapshot, RunSnapshotNode runNode, OpenXmlCompositeElement parent,
        InlineFormatting hyperlinkInlineFormatting = default,
        TextElementFormatting hyperlinkTextElementFormatting = default)
    {
        if (runNode.Length <= 0)
            return;

        var text = snapshot.GetText(runNode);
        if (string.IsNullOrEmpty(text))
            return;

        // Inherit formatting from any wrapping inlines by merging them into the
        // run's formatting before mapping.
        var effectiveInlineFormatting = MergeInlineFormatting(hyperlinkInlineFormatting, runNode.InlineFormatting);
        var effectiveTextElementFormatting = MergeTextElementFormatting(hyperlinkTextElementFormatting, runNode.TextElementFormatting);

        // Built once; WriteRunText clones it into every piece it produces.
        var runProperties = DocxFormatConverter.CreateRunProperties(effectiveInlineFormatting, effectiveTextElementFormatting,
            runNode.FormatMetadata as RunMetadata);
        var hasProperties = runProperties.HasChildren;

        // Line and page break characters become explicit OOXML breaks.
        if (text.AsSpan().IndexOfAny('\r', '\n', '\f') >= 0)
        {
            WriteRunText(text, runProperties, hasProperties, parent);
            return;
        }

        var wRun = new W.Run();
        if (hasProperties)
            wRun.Append(runProperties);

        var wText = new W.Text(text);
        // xml:space="preserve" keeps a leading or trailing space that XML whitespace handling
        // could otherwise drop; inner spaces need no flag.
        if (text[0] == ' ' || text[^1] == ' ')
            wText.Space = SpaceProcessingModeValues.Preserve;

        wRun.Append(wText);
        parent.Append(wRun);
    }

    /// <summary>
    /// Splits text at CR, LF and form feed into alternating text runs and break runs, each with its
    /// own copy of the properties. Example "ab\r\ncd\f": run "ab", a line break (the LF is
    /// skipped), run "cd", a page break, and no trailing run.
    /// </summary>
    private static void WriteRunText(
        string text,
        W.RunProperties runProperties,
        bool includeRunProperties,
        OpenXmlCompositeElement parent)
    {
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (c is not ('\r' or '\n' or '\f'))
                continue;

            if (i > start)
            {
                var textRun = new W.Run();
                if (includeRunProperties)
                    textRun.Append((W.RunProperties)runProperties.CloneNode(true));

                var segment = text[start..i];
                var wText = new W.Text(segment);
                if (segment[0] == ' ' || segment[^1] == ' ')
                    wText.Space = SpaceProcessingModeValues.Preserve;
                textRun.Append(wText);
                parent.Append(textRun);
            }

            var lineOperatorRun = new W.Run();
            if (includeRunProperties)
                lineOperatorRun.Append((W.RunProperties)runProperties.CloneNode(true));
            // A form feed becomes a page break; CR and LF become plain line breaks.
            lineOperatorRun.Append(
                c == '\f' ? new W.Break { Type = W.BreakValues.Page } : new W.Break());
            parent.Append(lineOperatorRun);

            // A CR LF pair denotes one visible newline; do not expand it into
            // two consecutive Breaks.
            if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                i++;

            // start moves past the separator, and past both characters of a CR LF pair.
            start = i + 1;
        }

        // Text after the last separator becomes a final run. Text ending in a separator leaves
        // nothing here.
        if (start < text.Length)
        {
            var textRun = new W.Run();
            if (includeRunProperties)
                textRun.Append((W.RunProperties)runProperties.CloneNode(true));
            var segment = text[start..];
            var wText = new W.Text(segment);
            if (segment[0] == ' ' || segment[^1] == ' ')
                wText.Space = SpaceProcessingModeValues.Preserve;
            textRun.Append(wText);
            parent.Append(textRun);
        }
    }

    /// <summary>
    /// The child's own value wins for the nullable fields. Superscript and subscript are OR-ed, so
    /// an inherited true cannot be switched off by a child. The result starts from default, so only
    /// these five fields are carried.
    /// </summary>
    private static InlineFormatting MergeInlineFormatting(InlineFormatting hyperlinkInlineFormatting, InlineFormatting own)
    {
        var merged = default(InlineFormatting);
        merged.TextDecorations = own.TextDecorations ?? hyperlinkInlineFormatting.TextDecorations;
        merged.UnderlineStyle = own.UnderlineStyle ?? hyperlinkInlineFormatting.UnderlineStyle;
        merged.BaselineAlignment = own.BaselineAlignment ?? hyperlinkInlineFormatting.BaselineAlignment;
        merged.IsSuperscript = own.IsSuperscript || hyperlinkInlineFormatting.IsSuperscript;
        merged.IsSubscript = own.IsSubscript || hyperlinkInlineFormatting.IsSubscript;
        return merged;
    }

    /// <summary>
    /// Starts from the child's own formatting, so any field not listed keeps the child's value.
    /// Each listed nullable field falls back to the inherited one only when the child's value is
    /// null.
    /// </summary>
    private static TextElementFormatting MergeTextElementFormatting(TextElementFormatting hyperlinkTextElementFormatting, TextElementFormatting own)
    {
        var merged = own;
        merged.FontWeight = own.FontWeight ?? hyperlinkTextElementFormatting.FontWeight;
        merged.FontStyle = own.FontStyle ?? hyperlinkTextElementFormatting.FontStyle;
        merged.FontStretch = own.FontStretch ?? hyperlinkTextElementFormatting.FontStretch;
        merged.FontSize = own.FontSize ?? hyperlinkTextElementFormatting.FontSize;
        merged.FontFamily = own.FontFamily ?? hyperlinkTextElementFormatting.FontFamily;
        merged.ForegroundArgb = own.ForegroundArgb ?? hyperlinkTextElementFormatting.ForegroundArgb;
        merged.BackgroundArgb = own.BackgroundArgb ?? hyperlinkTextElementFormatting.BackgroundArgb;
        merged.LetterSpacing = own.LetterSpacing ?? hyperlinkTextElementFormatting.LetterSpacing;
        return merged;
    }

    // Yields the block-level descendants (paragraphs, lists, tables) in
    // document order, descending through any other container.
    private static IEnumerable<SnapshotNode> EnumerateBlockNodes(SnapshotNode root)
    {
        // A block found here is not descended into, because its own writer handles its children.
        // Sections and other containers are walked through.
        foreach (var child in root.Children)
        {
            if (IsBlockNode(child.Kind))
            {
                yield return child;
                continue;
            }

            foreach (var descendant in EnumerateBlockNodes(child))
                yield return descendant;
        }
    }

    private static bool IsBlockNode(TextDocumentNodeKind kind) =>
        kind == TextDocumentNodeKind.Paragraph ||
        kind == TextDocumentNodeKind.List ||
        kind == TextDocumentNodeKind.Table;

    /// <summary>
    /// Yields a paragraph itself, or every paragraph found depth-first under any other node.
    /// </summary>
    private static IEnumerable<SnapshotNode> EnumerateParagraphs(SnapshotNode block)
    {
        if (block.Kind == TextDocumentNodeKind.Paragraph)
        {
            yield return block;
            yield break;
        }

        foreach (var child in block.Children)
            foreach (var paragraph in EnumerateParagraphs(child))
                yield return paragraph;
    }

    /// <summary>
    /// Writes a hyperlink node. An empty URI gives plain runs, "#name" gives an internal anchor
    /// link, and anything else gets an external relationship; if the relationship cannot be
    /// created, the content falls back to plain runs.
    /// </summary>
    private void WriteHyperlink(DocumentSnapshot snapshot, HyperlinkSnapshotNode node, OpenXmlCompositeElement parent)
    {
        var url = node.HyperlinkUri;
        if (string.IsNullOrEmpty(url))
        {
            // A hyperlink without a URI keeps its content as plain runs.
            WriteInlineChildren(snapshot, node, parent, _inheritedInlineFormatting, _inheritedTextElementFormatting);
            return;
        }

        // A lone "#" has length 1, so it skips the anchor branch and goes through the relationship
        // path.
        if (url.Length > 1 && url[0] == '#')
        {
            WriteHyperlinkContent(snapshot, node, parent, new W.Hyperlink { Anchor = url.Substring(1) });
            return;
        }

        if (!TryCreateHyperlinkRelationship(url, out var relationshipId))
        {
            WriteInlineChildren(snapshot, node, parent, _inheritedInlineFormatting, _inheritedTextElementFormatting);
            return;
        }

        WriteHyperlinkContent(snapshot, node, parent, new W.Hyperlink { Id = relationshipId });
    }

    private void WriteHyperlinkContent(
        DocumentSnapshot snapshot,
        HyperlinkSnapshotNode node,
        OpenXmlCompositeElement parent,
        W.Hyperlink hyperlink)
    {
        // Runs are written inside the w:hyperlink element, which is appended to parent only after
        // it is filled.
        WriteInlineChildren(snapshot, node, hyperlink, _inheritedInlineFormatting, _inheritedTextElementFormatting);
        parent.Append(hyperlink);
    }

    /// <summary>
    /// Uri.TryCreate is the first filter and the SDK call's exceptions are the second. Either
    /// failure returns false, with relationshipId left null. Each successful call adds a new
    /// external relationship; identical URLs are not shared.
    /// </summary>
    private bool TryCreateHyperlinkRelationship(string url, out string? relationshipId)
    {
        relationshipId = null;
        if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var hyperlinkUri))
            return false;

        try
        {
            relationshipId = _mainPart!.AddHyperlinkRelationship(hyperlinkUri, true).Id;
        }
        catch (Exception exception)
            when (exception is UriFormatException or ArgumentException or InvalidOperationException)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Embeds one inline picture. It encodes the image, shares the image part through
    /// GetOrAddImageRelationshipId, measures the extent in EMUs, and appends a run holding a
    /// wp:inline drawing. Zero-length nodes, failed encodes and non-positive extents write no
    /// drawing.
    /// </summary>
    private void WriteImage(ImageSnapshotNode imageNode, OpenXmlCompositeElement parent)
    {
        if (imageNode.Length == 0)
            return;

        if (!BoundedImageEncoder.TryEncode(imageNode, SupportedImageEncodings, BoundedImageEncoding.Png, _options,
                out var encodedBytes, out var format))
            return;

        // Any format other than Jpeg, Gif, Bmp or Tiff maps to a PNG part.
        var partType = GetDocxImagePartTypeInfo(format);
        var relationshipId = GetOrAddImageRelationshipId(encodedBytes, partType);

        var (cxEmu, cyEmu) = MeasureImageExtents(encodedBytes.Span, imageNode.Width, imageNode.Height);
        if (cxEmu <= 0 || cyEmu <= 0)
            return;

        // docPr ids must be unique in the document. The counter advances once per written drawing,
        // giving the names Image1, Image2 and so on.
        var docPropertyId = _nextDocPropertyId++;
        var docPropertyName = $"Image{docPropertyId}";
        // Empty alt text leaves out the descr attribute instead of writing an empty one.
        var description = string.IsNullOrEmpty(imageNode.AltText) ? null : imageNode.AltText;

        // Both the inline extent and the shape transform carry the same EMU size. The effect
        // extents and wrap distances are all zero.
        var drawing = new W.Drawing(
            new DW.Inline(
                new DW.Extent { Cx = cxEmu, Cy = cyEmu },
                new DW.EffectExtent
                {
                    LeftEdge = 0L,
                    TopEdge = 0L,
                    RightEdge = 0L,
                    BottomEdge = 0L
                },
                new DW.DocProperties
                {
                    Id = docPropertyId,
                    Name = docPropertyName,
                    Description = description
                },
                new DW.NonVisualGraphicFrameDrawingProperties(
                    new OXML.GraphicFrameLocks { NoChangeAspect = true }),
                new OXML.Graphic(
                    new OXML.GraphicData(
                        new Pic.Picture(
                            new Pic.NonVisualPictureProperties(
                                new Pic.NonVisualDrawingProperties
                                {
                                    Id = 0U,
                                    Name = docPropertyName,
                                    Description = description
                                },
                                new Pic.NonVisualPictureDrawingProperties()),
                            new Pic.BlipFill(
                                new OXML.Blip { Embed = relationshipId },
                                new OXML.Stretch(new OXML.FillRectangle())),
                            new Pic.ShapeProperties(
                                new OXML.Transform2D(
                                    new OXML.Offset { X = 0L, Y = 0L },
                                    new OXML.Extents { Cx = cxEmu, Cy = cyEmu }),
                                new OXML.PresetGeometry(new OXML.AdjustValueList())
                                {
                                    Preset = OXML.ShapeTypeValues.Rectangle
                                })))
                    {
                        Uri = DrawingPictureNamespace
                    })
            )
            {
                DistanceFromTop = 0U,
                DistanceFromBottom = 0U,
                DistanceFromLeft = 0U,
                DistanceFromRight = 0U
            });

        parent.Append(new W.Run(drawing));
    }

    /// <summary>
    /// Deduplicates image parts within one document. The first occurrence of a given content type
    /// and byte sequence adds the part and caches its id; later identical images return that id.
    /// </summary>
    private string GetOrAddImageRelationshipId(ReadOnlyMemory<byte> encodedBytes, PartTypeInfo partType)
    {
        _imageRelationshipIds ??= new Dictionary<string, string>();
        var cacheKey = GetImageEncodingCacheKey(encodedBytes.Span, partType.ContentType);
        if (_imageRelationshipIds.TryGetValue(cacheKey, out var existingRelationshipId))
            return existingRelationshipId;

        var imagePart = _mainPart!.AddImagePart(partType);
        using (var partStream = new MemoryStream(encodedBytes.ToArray(), false))
        {
            imagePart.FeedData(partStream);
        }

        var relationshipId = _mainPart.GetIdOfPart(imagePart);
        _imageRelationshipIds[cacheKey] = relationshipId;
        return relationshipId;
    }

    /// <summary>
    /// The key is the content type, a colon and the 64 uppercase hex digits of the SHA-256, for
    /// example "image/png:" followed by the hash.
    /// </summary>
    private static string GetImageEncodingCacheKey(ReadOnlySpan<byte> encodedBytes, string contentType)
    {
        Span<byte> hashBytes = stackalloc byte[SHA256.HashSizeInBytes];
        SHA256.HashData(encodedBytes, hashBytes);
        return contentType + ":" + Convert.ToHexString(hashBytes);
    }

    private static PartTypeInfo GetDocxImagePartTypeInfo(BoundedImageEncoding format)
        => format switch
        {
            BoundedImageEncoding.Jpeg => ImagePartType.Jpeg,
            BoundedImageEncoding.Gif => ImagePartType.Gif,
            BoundedImageEncoding.Bmp => ImagePartType.Bmp,
            BoundedImageEncoding.Tiff => ImagePartType.Tiff,
            _ => ImagePartType.Png
        };

    /// <summary>
    /// Body-level entry point; list content goes to the current _container.
    /// </summary>
    private void WriteList(DocumentSnapshot snapshot, SnapshotNode node)
    {
        WriteListTo(snapshot, node, _container!);
    }

    /// <summary>
    /// Writes one list as numbered paragraphs in container. Each call creates a new numbering
    /// instance, and nested lists reuse that instance at deeper levels.
    /// </summary>
    private void WriteListTo(DocumentSnapshot snapshot, SnapshotNode node, OpenXmlCompositeElement container)
    {
        if (node is not ListSnapshotNode listNode)
            return;

        var listFormatting = listNode.ListFormatting;
        // Missing marker style and start index default to a disc bullet and 1.
        var markerStyle = listFormatting.MarkerStyle ?? TextMarkerStyle.Disc;
        var startIndex = listFormatting.StartIndex ?? 1;
        var metadata = node.FormatMetadata as DocxListMetadata;
        var numberingId = CreateNumberingInstance(markerStyle, startIndex, metadata);

        // Record the numbering instance this list was written with.
        if (metadata is null)
        {
            // Replaces the node's FormatMetadata, so the snapshot node keeps the numbering id
            // after serialization. Existing abstract id, levels and style name are copied.
            node.FormatMetadata = new DocxListMetadata { NumberingId = numberingId };
        }
        else
        {
            node.FormatMetadata = new DocxListMetadata
            {
                AbstractNumberId = metadata.AbstractNumberId,
                NumberingId = numberingId,
                Levels = metadata.Levels,
                StyleName = metadata.StyleName
            };
        }

        // Remembered only when padding is set; the first paragraph written for this list consumes
        // it.
        if (listNode.BlockFormatting.Padding.HasValue)
            _pendingListFormatting = listNode.BlockFormatting;

        WriteListItems(snapshot, node, numberingId, 0, container);
    }

    /// <summary>
    /// Walks items and nested lists and raises the level for each nesting. Example: list, item,
    /// paragraph is level 0; list, item, list, item, paragraph is level 1. Children of other kinds
    /// are skipped.
    /// </summary>
    private void WriteListItems(
        DocumentSnapshot snapshot, SnapshotNode listNode, int numberingId, int level, OpenXmlCompositeElement container)
    {
        foreach (var child in listNode.Children)
        {
            if (child.Kind == TextDocumentNodeKind.ListItem)
                WriteListItem(snapshot, child, numberingId, level, container);
            else if (child.Kind == TextDocumentNodeKind.List && child is ListSnapshotNode)
                WriteListItems(snapshot, child, numberingId, level + 1, container);
        }
    }

    /// <summary>
    /// Writes an item's paragraphs with the item's formatting as a base. Nested lists recurse one
    /// level deeper with the same numbering id.
    /// </summary>
    private void WriteListItem(
        DocumentSnapshot snapshot, SnapshotNode itemNode, int numberingId, int level, OpenXmlCompositeElement container)
    {
        ThrowIfCancellationRequested();

        var itemBlockFormatting = default(BlockFormatting);
        var itemTextFormatting = default(TextElementFormatting);
        if (itemNode is BlockSnapshotNode itemBlock)
        {
            itemBlockFormatting = itemBlock.BlockFormatting;
            itemTextFormatting = itemNode.TextElementFormatting;
        }

        foreach (var child in itemNode.Children)
        {
            if (child.Kind == TextDocumentNodeKind.Paragraph)
                WriteListParagraph(snapshot, child, numberingId, level, itemBlockFormatting, itemTextFormatting, container);
            else if (child.Kind == TextDocumentNodeKind.List && child is ListSnapshotNode)
                WriteListItems(snapshot, child, numberingId, level + 1, container);
        }
    }

    /// <summary>
    /// Builds a numbered paragraph. Block formatting from the item and the paragraph is merged,
    /// text formatting is merged, then numPr with the level and instance id is added, along with
    /// the list padding attribute if one is pending.
    /// </summary>
    private void WriteListParagraph(
        DocumentSnapshot snapshot,
        SnapshotNode node,
        int numberingId,
        int level,
        BlockFormatting itemBlockFormatting,
        TextElementFormatting itemTextFormatting,
        OpenXmlCompositeElement container)
    {
        var paragraph = new W.Paragraph();
        var paragraphProperties = new W.ParagraphProperties();
        var textFormatting = node.TextElementFormatting;
        if (node is BlockSnapshotNode blockNode)
        {
            var pm = node.FormatMetadata as ParagraphFormatMetadata;
            var blockFormatting = MergeListBlockFormatting(itemBlockFormatting, blockNode.BlockFormatting);
            textFormatting = MergeTextElementFormatting(itemTextFormatting, node.TextElementFormatting);
            paragraphProperties = DocxFormatConverter.CreateParagraphProperties(blockFormatting, textFormatting, pm, _options);
        }

        // The level is the nesting depth from WriteListItems; the list's abstract definition must
        // have a level with that index for the marker to come from it.
        paragraphProperties.NumberingProperties = new W.NumberingProperties
        {
            NumberingLevelReference = new W.NumberingLevelReference { Val = level },
            NumberingId = new W.NumberingId { Val = numberingId }
        };

        // The list's own padding is carried on its first paragraph.
        if (_pendingListFormatting is { } pendingListFormatting)
        {
            // Cleared right after use, so only the first paragraph of the list carries the
            // padding.
            DocxFormatConverter.WriteListPaddingAttribute(paragraphProperties, pendingListFormatting, _options);
            _pendingListFormatting = null;
        }

        paragraph.Append(paragraphProperties);
        WriteInlineChildren(snapshot, node, paragraph, default, textFormatting);
        container.Append(paragraph);
    }

    /// <summary>
    /// Item values win for text indent, margin and flow direction. The paragraph wins for
    /// alignment, line height, padding, borders, tab stops, page breaks and keep/widow settings; an
    /// empty tab stop array counts as unset.
    /// </summary>
    private static BlockFormatting MergeListBlockFormatting(BlockFormatting item, BlockFormatting paragraph)
    {
        var merged = default(BlockFormatting);
        merged.TextIndent = item.TextIndent ?? paragraph.TextIndent;
        merged.Margin = item.Margin ?? paragraph.Margin;
        merged.FlowDirection = item.FlowDirection ?? paragraph.FlowDirection;
        merged.TextAlignment = paragraph.TextAlignment ?? item.TextAlignment;
        merged.LineHeight = paragraph.LineHeight ?? item.LineHeight;
        merged.Padding = paragraph.Padding ?? item.Padding;
        merged.BorderThickness = paragraph.BorderThickness ?? item.BorderThickness;
        merged.BorderBrushArgb = paragraph.BorderBrushArgb ?? item.BorderBrushArgb;
        merged.TabStopPositions = paragraph.TabStopPositions is { Length: > 0 }
            ? paragraph.TabStopPositions
            : item.TabStopPositions;
        merged.PageBreakBefore = paragraph.PageBreakBefore ?? item.PageBreakBefore;
        merged.KeepTogether = paragraph.KeepTogether ?? item.KeepTogether;
        merged.KeepWithNext = paragraph.KeepWithNext ?? item.KeepWithNext;
        merged.WidowControl = paragraph.WidowControl ?? item.WidowControl;
        return merged;
    }

    /// <summary>
    /// Adds one abstractNum and one num to the numbering part and returns the num id. Metadata
    /// levels are used when present; otherwise nine default levels are generated from the marker
    /// style, with the start index applied only to level 0.
    /// </summary>
    private int CreateNumberingInstance(TextMarkerStyle markerStyle, int startIndex, DocxListMetadata? metadata)
    {
        EnsureNumberingPart();
        var abstractNumId = _nextAbstractNumId++;
        var numId = _nextNumId++;
        var abstractNum = new W.AbstractNum { AbstractNumberId = abstractNumId };

        var levelDefinitions = metadata?.Levels;
        if (levelDefinitions is { Length: > 0 })
        {
            var sortedLevels = new List<DocxNumberingLevelDefinition>(levelDefinitions.Length);
            for (var i = 0; i < levelDefinitions.Length; i++)
                sortedLevels.Add(levelDefinitions[i]);
            // Metadata levels are written in ascending Level order whatever their order in the
            // array.
            sortedLevels.Sort((left, right) => left.Level.CompareTo(right.Level));
            for (var i = 0; i < sortedLevels.Count; i++)
                abstractNum.Append(CreateLevel(sortedLevels[i]));
        }
        else
        {
            // OOXML list levels run from 0 to 8; nested lists reference the deeper ones.
            for (var levelIndex = 0; levelIndex < 9; levelIndex++)
            {
                // Only level 0 starts at startIndex; deeper levels start at 1. For numbered
                // styles, level n shows "%n+1.", so level 2 shows "%3.".
                var defaultLevel = CreateDefaultLevel(markerStyle, levelIndex == 0 ? startIndex : 1);
                defaultLevel.LevelIndex = levelIndex;
                if (!DocxFormatConverter.IsBulletMarker(markerStyle))
                    defaultLevel.LevelText = new W.LevelText { Val = $"%{levelIndex + 1}." };
                abstractNum.Append(defaultLevel);
            }
        }

        var numberingInstance = new W.NumberingInstance { NumberID = numId };
        numberingInstance.AbstractNumId = new W.AbstractNumId { Val = abstractNumId };

        // Abstract numbering definitions must precede the numbering instances.
        var numbering = _numberingPart!.Numbering;
        if (numbering is not null)
            numbering.InsertBefore(abstractNum, numbering.Elements<W.NumberingInstance>().FirstOrDefault());
        numbering?.Append(numberingInstance);
        numbering?.Save();
        return numId;
    }

    /// <summary>
    /// Builds a level with index 0; the caller overwrites the index, and for numbered styles the
    /// text too. Bullet styles get a bullet format, symbol and symbol fonts. Numbered styles get
    /// the converted format, "%1." and the start value.
    /// </summary>
    private static W.Level CreateDefaultLevel(TextMarkerStyle markerStyle, int startIndex)
    {
        var level = new W.Level { LevelIndex = 0 };
        if (DocxFormatConverter.IsBulletMarker(markerStyle))
        {
            level.NumberingFormat = new W.NumberingFormat { Val = W.NumberFormatValues.Bullet };
            level.LevelText = new W.LevelText { Val = DocxFormatConverter.GetBulletSymbol(markerStyle) };
            var (asciiFont, highAnsiFont) = DocxFormatConverter.GetBulletFontNames(markerStyle);
            level.NumberingSymbolRunProperties = new W.NumberingSymbolRunProperties
            {
                RunFonts = new W.RunFonts
                {
                    Ascii = asciiFont,
                    HighAnsi = highAnsiFont,
                    Hint = W.FontTypeHintValues.Default
                }
            };
        }
        else
        {
            level.NumberingFormat = new W.NumberingFormat { Val = DocxFormatConverter.ToMarkerNumberFormat(markerStyle) };
            level.LevelText = new W.LevelText { Val = "%1." };
            level.StartNumberingValue = new W.StartNumberingValue { Val = startIndex };
        }

        return level;
    }

    /// <summary>
    /// Builds one level from stored metadata. Marker, text and start value follow the same rules as
    /// the default level, with a start index of 0 or less written as 1. Indentation and
    /// justification go into the level's pPr only when present.
    /// </summary>
    private static W.Level CreateLevel(DocxNumberingLevelDefinition definition)
    {
        var level = new W.Level { LevelIndex = definition.Level };
        if (DocxFormatConverter.IsBulletMarker(definition.MarkerStyle))
        {
            level.NumberingFormat = new W.NumberingFormat { Val = W.NumberFormatValues.Bullet };
            level.LevelText = new W.LevelText { Val = DocxFormatConverter.GetBulletSymbol(definition.MarkerStyle) };
            var (asciiFont, highAnsiFont) = DocxFormatConverter.GetBulletFontNames(definition.MarkerStyle);
            level.NumberingSymbolRunProperties = new W.NumberingSymbolRunProperties
            {
                RunFonts = new W.RunFonts
                {
                    Ascii = asciiFont,
                    HighAnsi = highAnsiFont,
                    Hint = W.FontTypeHintValues.Default
                }
            };
        }
        else
        {
            level.NumberingFormat = new W.NumberingFormat { Val = DocxFormatConverter.ToMarkerNumberFormat(definition.MarkerStyle) };
            level.LevelText = new W.LevelText { Val = $"%{definition.Level + 1}." };
            level.StartNumberingValue = new W.StartNumberingValue
            {
                Val = definition.StartIndex > 0 ? definition.StartIndex : 1
            };
        }

        // Indents are written as invariant-free integer strings in twips, each only when present.
        var hasIndentation = definition.LeftIndentTwips.HasValue ||
                             definition.RightIndentTwips.HasValue ||
                             definition.FirstLineIndentTwips.HasValue ||
                             definition.HangingIndentTwips.HasValue;
        var previousParagraphProperties = new W.PreviousParagraphProperties();
        if (hasIndentation)
        {
            var indentation = new W.Indentation();
            if (definition.LeftIndentTwips.HasValue)
                indentation.Left = definition.LeftIndentTwips.Value.ToString();
            if (definition.RightIndentTwips.HasValue)
                indentation.Right = definition.RightIndentTwips.Value.ToString();
            if (definition.FirstLineIndentTwips.HasValue)
                indentation.FirstLine = definition.FirstLineIndentTwips.Value.ToString();
            if (definition.HangingIndentTwips.HasValue)
                indentation.Hanging = definition.HangingIndentTwips.Value.ToString();
            previousParagraphProperties.Indentation = indentation;
        }

        // An unknown or blank justification writes no jc element.
        var justification = ParseJustification(definition.Justification);
        if (justification.HasValue)
            previousParagraphProperties.Justification = new W.Justification { Val = justification.Value };

        if (previousParagraphProperties.HasChildren)
            level.PreviousParagraphProperties = previousParagraphProperties;

        return level;
    }

    /// <summary>
    /// Case-insensitive after trimming, so " Center " maps to Center. Any value outside the listed
    /// names gives null.
    /// </summary>
    private static W.JustificationValues? ParseJustification(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        return value.Trim().ToLowerInvariant() switch
        {
            "center" => W.JustificationValues.Center,
            "right" => W.JustificationValues.Right,
            "end" => W.JustificationValues.End,
            "both" => W.JustificationValues.Both,
            "distribute" => W.JustificationValues.Distribute,
            "left" => W.JustificationValues.Left,
            "start" => W.JustificationValues.Start,
            _ => null
        };
    }

    /// <summary>
    /// Creates the numbering part and its root element on first use.
    /// </summary>
    private void EnsureNumberingPart()
    {
        if (_numberingPart is not null)
            return;

        _numberingPart = _mainPart!.AddNewPart<NumberingDefinitionsPart>();
        _numberingPart.Numbering = new W.Numbering();
    }

    /// <summary>
    /// Builds one w:tbl in order: tblPr, an optional tblGrid, then rows, and appends it to
    /// _container. Grid widths come from stored metadata twips or from ConvertColumnsToGridTwips
    /// with the table's available width; the table width, layout and cell widths are derived from
    /// the grid when metadata does not give them.
    /// </summary>
    private void WriteTable(DocumentSnapshot snapshot, SnapshotNode node)
    {
        if (node is not TableSnapshotNode tableNode)
            return;

        var table = new W.Table();
        var tableProperties = new W.TableProperties();
        var tableFmt = tableNode.TableFormatting;
        var tableMetadata = node.FormatMetadata as TableMetadata;

        if (tableMetadata is not null && tableMetadata.StyleId is not null)
        {
            tableProperties.TableStyle = new W.TableStyle { Val = tableMetadata.StyleId };
        }

        // Only a positive left margin becomes tblInd; other sides are kept only as private
        // attributes below.
        if (tableNode.BlockFormatting.Margin is { } tableMargin)
        {
            if (tableMargin.Left > 0)
            {
                tableProperties.TableIndentation = new W.TableIndentation
                {
                    Width = DocxFormatConverter.ToTwips(tableMargin.Left),
                    Type = W.TableWidthUnitValues.Dxa
                };
            }
        }

        if (_options.PreserveUnmappedFormatting && tableNode.BlockFormatting.Margin is { } preservedMargin)
        {
            AddSerializerOnlyTableMargin(tableProperties, TableMarginTopTwipsAttributeName, preservedMargin.Top);
            AddSerializerOnlyTableMargin(tableProperties, TableMarginLeftTwipsAttributeName, preservedMargin.Left);
            AddSerializerOnlyTableMargin(tableProperties, TableMarginRightTwipsAttributeName, preservedMargin.Right);
            AddSerializerOnlyTableMargin(tableProperties, TableMarginBottomTwipsAttributeName, preservedMargin.Bottom);
        }

        if (_options.PreserveUnmappedFormatting && tableFmt.Columns is { Length: > 0 })
            SetColumnDefinitions(tableProperties, tableFmt.Columns);

        int[]? resolvedGridTwips = null;
        if (tableFmt.Columns is { Length: > 0 })
        {
            // Stored grid twips from metadata win over widths computed from column definitions.
            resolvedGridTwips = tableMetadata?.GridColumnTwips is { Length: > 0 } explicitTwips
                ? explicitTwips
                : ConvertColumnsToGridTwips(
                    tableFmt.Columns, ResolveTableWidthDip(snapshot, node, tableMetadata), out _);
        }

        if (tableMetadata?.TableWidth is int widthValue)
        {
            tableProperties.TableWidth = new W.TableWidth
            {
                Width = widthValue.ToString(),
                Type = ToTableWidthUnit(tableMetadata.TableWidthType)
            };
        }
        else if (resolvedGridTwips is not null && resolvedGridTwips.Length > 0)
        {
            // Example: grid [2000, 0, 3000] gives a width of 2000 + 1 + 3000 = 5001 twips, since
            // each column counts as at least 1.
            var contentWidth = 0;
            for (var resolvedColumnIndex = 0;
                 resolvedColumnIndex < resolvedGridTwips.Length;
                 resolvedColumnIndex++)
            {
                contentWidth += Math.Max(1, resolvedGridTwips[resolvedColumnIndex]);
            }
            tableProperties.TableWidth = new W.TableWidth
            {
                Width = contentWidth.ToString(),
                Type = W.TableWidthUnitValues.Dxa
            };
        }
        else
        {
            // Without metadata or a grid, the table is auto width with value 0.
            tableProperties.TableWidth = new W.TableWidth
            {
                Width = "0",
                Type = W.TableWidthUnitValues.Auto
            };
        }

        if (tableMetadata?.TableLayout is { } gridLayout)
        {
            tableProperties.TableLayout = new W.TableLayout
            {
                Type = gridLayout == "fixed"
                    ? W.TableLayoutValues.Fixed
                    : W.TableLayoutValues.Autofit
            };
        }
        else if (resolvedGridTwips is not null && resolvedGridTwips.Length > 0)
        {
            // A computed grid implies fixed layout, so readers keep the given column widths.
            tableProperties.TableLayout = new W.TableLayout
            {
                Type = W.TableLayoutValues.Fixed
            };
        }

        // Derived borders are used when the formatting defines any; otherwise every edge and
        // inside line gets the default border below.
        var derivedBorders = DeriveTableBorders(tableNode.BlockFormatting, tableFmt);
        tableProperties.TableBorders = derivedBorders ?? new W.TableBorders
        {
            // Without explicit borders every edge gets a single half-point auto border.
            TopBorder = new W.TopBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
            LeftBorder = new W.LeftBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
            BottomBorder = new W.BottomBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
            RightBorder = new W.RightBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
            InsideHorizontalBorder = new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" },
            InsideVerticalBorder = new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4U, Space = 0U, Color = "auto" }
        };

        if (tableMetadata?.CellSpacing is { } cellSpacing)
        {
            tableProperties.TableCellSpacing = new W.TableCellSpacing
            {
                Width = cellSpacing.ToString(),
                Type = W.TableWidthUnitValues.Dxa
            };
        }

        table.Append(tableProperties);

        // tblGrid follows tblPr and precedes the rows. Without a computed grid it is written
        // empty.
        if (tableFmt.Columns is { Length: > 0 })
        {
            var grid = new W.TableGrid();
            if (resolvedGridTwips is not null)
            {
                for (var i = 0; i < resolvedGridTwips.Length; i++)
                    grid.Append(new W.GridColumn { Width = resolvedGridTwips[i].ToString() });
            }
            table.Append(grid);
        }

        // Rows are emitted flat, one <w:tr> per row regardless of row grouping.
        var columnCount = tableFmt.Columns?.Length ?? 0;
        // The placement grid is built only when column definitions exist; without it, rows fall
        // back to direct cell writing with no spans.
        var rowSpanGrid = columnCount > 0 ? TableGridBuilder.BuildGrid(node, columnCount) : null;

        WriteTableRows(snapshot, node, table, resolvedGridTwips, rowSpanGrid);

        _container!.Append(table);
    }

    // Walks a Table/TableRowGroup/TableRow tree, writing each leaf TableRow as a w:tr.
    private void WriteTableRows(
        DocumentSnapshot snapshot, SnapshotNode tableOrGroup, W.Table table,
        int[]? gridTwips, List<List<TableCellPlacement>>? rowSpanGrid)
    {
        // Rows from all row groups are flattened depth-first, so index ri lines up with the
        // placement grid's row index.
        var rows = new List<SnapshotNode>();
        CollectRows(tableOrGroup, rows);

        for (var ri = 0; ri < rows.Count; ri++)
        {
            var row = rows[ri];
            // Rows beyond the placement grid's length fall back to writing cells directly.
            var cellPlacements = rowSpanGrid is not null && ri < rowSpanGrid.Count
                ? rowSpanGrid[ri]
                : null;

            WriteTableRow(snapshot, row, table, gridTwips, cellPlacements);
        }
    }

    // Depth-first collection of all leaf TableRow nodes from a table/group tree.
    private static void CollectRows(SnapshotNode node, List<SnapshotNode> rows)
    {
        // Only TableRow and TableRowGroup children are considered; other kinds under a table or
        // group are ignored.
        foreach (var child in node.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRow)
                rows.Add(child);
            else if (child.Kind == TextDocumentNodeKind.TableRowGroup)
                CollectRows(child, rows);
        }
    }

    /// <summary>
    /// Writes one w:tr. The row background is stored as a private attribute and passed to cells as
    /// shading, a minimum height becomes trHeight "atLeast", and cells are written from the
    /// placement list when one exists.
    /// </summary>
    private void WriteTableRow(
        DocumentSnapshot snapshot, SnapshotNode rowNode, W.Table table,
        int[]? gridTwips, List<TableCellPlacement>? cellPlacements)
    {
        ThrowIfCancellationRequested();

        var row = new W.TableRow();
        var rowBackgroundArgb = rowNode.TextElementFormatting.BackgroundArgb;
        if (rowBackgroundArgb is { } backgroundArgb)
            SetRowBackground(row, backgroundArgb);

        // trPr is appended before any cell, since it must precede the cells in the row.
        if (rowNode is BlockSnapshotNode { BlockFormatting.MinHeight: { } rowMinHeight } && rowMinHeight > 0)
        {
            row.AppendChild(
                new W.TableRowProperties(new W.TableRowHeight
                {
                    Val = (uint)Math.Max(0, DocxFormatConverter.ToTwips(rowMinHeight)),
                    HeightType = W.HeightRuleValues.AtLeast
                }));
        }

        // Continuation placements are the lower parts of a row span; they get an empty merged cell
        // instead of content.
        if (cellPlacements is not null)
        {
            foreach (var placement in cellPlacements)
            {
                if (placement.IsContinuation)
                {
                    WriteContinuationCell(placement, row, gridTwips, rowBackgroundArgb);
                }
                else
                {
                    WriteTableCell(snapshot, placement.Node, row, placement.Column,
                        placement.ColumnSpan, placement.RowSpan, gridTwips, rowBackgroundArgb);
                }
            }
        }
        else
        {
            // Fallback: no row-span grid, just emit cells directly
            var cellIndex = 0;
            // Without placements, every TableCell child takes the next column index with no spans;
            // other children are skipped.
            foreach (var cellNode in rowNode.Children)
            {
                if (cellNode.Kind != TextDocumentNodeKind.TableCell)
                    continue;

                WriteTableCell(snapshot, cellNode, row, cellIndex, 1, 1, gridTwips, rowBackgroundArgb);
                cellIndex++;
            }
        }

        table.Append(row);
    }

    /*
     * Write a continuation cell for a table row where vMerge="continue" is needed.
     * The grid column width is preserved for layout purposes but no content is emitted.
     */
    private void WriteContinuationCell(TableCellPlacement placement, W.TableRow row, int[]? gridTwips, uint? rowBackgroundArgb)
    {
        var cell = new W.TableCell();
        var props = new W.TableCellProperties();

        // Width is written only when the start column lies inside the grid; GridSpanTwips sums the
        // spanned columns.
        if (gridTwips is not null && placement.Column >= 0
                                  && placement.Column < gridTwips.Length)
        {
            var width = GridSpanTwips(gridTwips, placement.Column, placement.ColumnSpan);
            props.TableCellWidth = new W.TableCellWidth
            {
                Width = width.ToString(),
                Type = W.TableWidthUnitValues.Dxa
            };
        }

        if (placement.ColumnSpan > 1)
        {
            props.GridSpan = new W.GridSpan { Val = placement.ColumnSpan };
        }

        // vMerge "continue" joins this cell to the restart cell above it in the same column.
        props.VerticalMerge = new W.VerticalMerge
        {
            Val = W.MergedCellValues.Continue
        };

        if (rowBackgroundArgb is { } backgroundArgb)
        {
            props.Shading = new W.Shading
            {
                Val = W.ShadingPatternValues.Clear,
                Fill = DocxFormatConverter.ToHexColor(backgroundArgb)
            };
        }

        cell.Append(props);
        // OOXML requires every table cell to contain a paragraph.
        cell.Append(new W.Paragraph());

        row.Append(cell);
    }

    /// <summary>
    /// Builds table borders from the table's own formatting. Outer edges come from a positive
    /// thickness, or from a brush alone with thickness 1 on every side; inside lines come from a
    /// positive inside width. It returns null when nothing applies, letting the caller use the
    /// default border set.
    /// </summary>
    private static W.TableBorders? DeriveTableBorders(BlockFormatting tableBlockFmt, TableFormatting tableFmt)
    {
        var hasTableBorder = tableBlockFmt.BorderThickness is { } tBorder
                             && (tBorder.Left > 0 || tBorder.Top > 0 || tBorder.Right > 0 || tBorder.Bottom > 0);
        var hasTableBrush = tableBlockFmt.BorderBrushArgb.HasValue;
        var hasInsideBorder = tableFmt.InsideBorderWidth > 0;

        if (!hasTableBorder && !hasTableBrush && !hasInsideBorder)
            return null;

        var borders = new W.TableBorders();

        if (hasTableBorder || hasTableBrush)
        {
            // Example: a brush with no thickness gives Thickness(1), so all four edges get
            // MakeBorder(1) = size 6 in that brush.
            var border = hasTableBorder ? tableBlockFmt.BorderThickness!.Value : new Thickness(1);
            var brush = tableBlockFmt.BorderBrushArgb.HasValue
                ? DocxFormatConverter.ToHexColor(tableBlockFmt.BorderBrushArgb.Value) : "auto";
            if (border.Top > 0) borders.TopBorder = MakeBorder<W.TopBorder>(border.Top, brush);
            if (border.Left > 0) borders.LeftBorder = MakeBorder<W.LeftBorder>(border.Left, brush);
            if (border.Bottom > 0) borders.BottomBorder = MakeBorder<W.BottomBorder>(border.Bottom, brush);
            if (border.Right > 0) borders.RightBorder = MakeBorder<W.RightBorder>(border.Right, brush);
        }

        if (hasInsideBorder)
        {
            var insideBrush = tableFmt.InsideBorderArgb.HasValue
                ? DocxFormatConverter.ToHexColor(tableFmt.InsideBorderArgb.Value) : "auto";
            borders.InsideHorizontalBorder = MakeBorder<W.InsideHorizontalBorder>(tableFmt.InsideBorderWidth, insideBrush);
            borders.InsideVerticalBorder = MakeBorder<W.InsideVerticalBorder>(tableFmt.InsideBorderWidth, insideBrush);
        }

        return borders.HasChildren ? borders : null;
    }

    /// <summary>
    /// Example: 1 DIP gives 1 × 72/96 × 8 = 6 eighths of a point, and 2 DIPs give 12. Very thin
    /// values round down and are clamped to 1.
    /// </summary>
    private static T MakeBorder<T>(double dips, string brush) where T : W.BorderType, new()
    {
        // 1 DIP = 0.75 pt; OOXML border size is in eighths of a pt.
        var sizePt = (uint)Math.Max(1, Math.Round(dips * 72d / 96d * 8d));
        return new T { Val = W.BorderValues.Single, Size = sizePt, Color = brush };
    }

    /// <summary>
    /// Writes one w:tc with its properties and content. Width comes from cell metadata or the grid
    /// span; vMerge "restart" starts a row span; metadata alignment wins over block alignment; cell
    /// shading wins over row shading.
    /// </summary>
    private void WriteTableCell(DocumentSnapshot snapshot, SnapshotNode cellNode, W.TableRow row, int columnIndex,
        int gridSpan, int rowSpan, int[]? gridTwips, uint? rowBackgroundArgb = null)
    {
        ThrowIfCancellationRequested();

        var cell = new W.TableCell();
        var props = new W.TableCellProperties();
        var cellMeta = cellNode.FormatMetadata as TableCellMetadata;

        if (cellMeta?.WidthValue is int cellWidth)
        {
            props.TableCellWidth = new W.TableCellWidth
            {
                Width = cellWidth.ToString(),
                Type = ToTableWidthUnit(cellMeta.WidthType)
            };
        }
        else if (gridTwips is not null && columnIndex >= 0
                                           && columnIndex < gridTwips.Length)
        {
            var width = GridSpanTwips(gridTwips, columnIndex, gridSpan);
            props.TableCellWidth = new W.TableCellWidth
            {
                Width = width.ToString(),
                Type = W.TableWidthUnitValues.Dxa
            };
        }

        if (gridSpan > 1)
        {
            props.GridSpan = new W.GridSpan { Val = gridSpan };
        }

        // Only the top cell of a span gets "restart"; the cells below come from
        // WriteContinuationCell.
        if (rowSpan > 1)
        {
            props.VerticalMerge = new W.VerticalMerge
            {
                Val = W.MergedCellValues.Restart
            };
        }

        if (cellMeta?.VerticalAlignment is { } verticalAlignment)
        {
            props.TableCellVerticalAlignment = new W.TableCellVerticalAlignment
            {
                Val = verticalAlignment switch
                {
                    "center" => W.TableVerticalAlignmentValues.Center,
                    "bottom" => W.TableVerticalAlignmentValues.Bottom,
                    _ => W.TableVerticalAlignmentValues.Top
                }
            };
        }

        // Runs after the metadata alignment, so SetCellBlockProperties sets an alignment only when
        // metadata gave none.
        if (cellNode is BlockSnapshotNode cellBlockNode)
            SetCellBlockProperties(props, cellBlockNode.BlockFormatting, cellNode.TextElementFormatting);

        // A cell without its own background inherits the row's.
        if (props.Shading is null && rowBackgroundArgb.HasValue)
        {
            props.Shading = new W.Shading
            {
                Val = W.ShadingPatternValues.Clear,
                Fill = DocxFormatConverter.ToHexColor(rowBackgroundArgb.Value)
            };
        }

        // tcPr is appended only when non-empty, and before the content so it is the cell's first
        // child.
        if (props.HasChildren)
            cell.Append(props);

        // Set by WriteCellContent when any paragraph or list is written.
        var hasContent = false;
        foreach (var child in cellNode.Children)
            WriteCellContent(snapshot, child, cell, ref hasContent);

        // OOXML requires every table cell to contain a paragraph.
        if (!hasContent)
            cell.Append(new W.Paragraph());

        row.Append(cell);
    }

    /// <summary>
    /// Sums grid widths over a span clamped to the grid's end, with each column counting as at
    /// least 1. Example: grid [1000, 2000, 0], start 1, span 5 gives end 3 and a width of 2000 + 1
    /// = 2001.
    /// </summary>
    private static int GridSpanTwips(int[] gridTwips, int startColumn, int span)
    {
        var width = 0;
        var end = Math.Min(gridTwips.Length, startColumn + Math.Max(1, span));
        for (var column = startColumn; column < end; column++)
            width += Math.Max(1, gridTwips[column]);
        return Math.Max(1, width);
    }

    /// <summary>
    /// Writes paragraphs and lists directly into the cell. Any other node, such as a nested table,
    /// is descended into, so its paragraphs and lists land flat in this cell.
    /// </summary>
    private void WriteCellContent(DocumentSnapshot snapshot, SnapshotNode node, W.TableCell cell, ref bool hasContent)
    {
        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            WriteTableCellParagraph(snapshot, node, cell);
            hasContent = true;
            return;
        }

        if (node.Kind == TextDocumentNodeKind.List)
        {
            WriteListTo(snapshot, node, cell);
            hasContent = true;
            return;
        }

        for (var i = 0; i < node.Children.Count; i++)
            WriteCellContent(snapshot, node.Children[i], cell, ref hasContent);
    }

    /// <summary>
    /// Same mapping as WriteParagraph, but the paragraph is appended to the given cell and not to
    /// _container.
    /// </summary>
    private void WriteTableCellParagraph(DocumentSnapshot snapshot, SnapshotNode node, W.TableCell cell)
    {
        var paragraph = new W.Paragraph();

        if (node is BlockSnapshotNode blockNode)
        {
            var pm = node.FormatMetadata as ParagraphFormatMetadata;
            var paragraphProperties = DocxFormatConverter.CreateParagraphProperties(
                blockNode.BlockFormatting, node.TextElementFormatting, pm, _options);
            if (node.Length == 0)
            {
                var markProps = DocxFormatConverter.CreateParagraphMarkRunProperties(node.TextElementFormatting);
                if (markProps is not null)
                    paragraphProperties.ParagraphMarkRunProperties = markProps;
            }
            if (paragraphProperties.HasChildren)
                paragraph.Append(paragraphProperties);
        }

        WriteInlineChildren(snapshot, node, paragraph, default, node.TextElementFormatting);
        cell.Append(paragraph);
    }

    /// <summary>
    /// Maps a cell's block and text formatting to tcPr: background shading, center or bottom
    /// alignment when none is set yet, per-side borders with positive thickness, and per-side
    /// margins with positive padding. Top alignment is never written here.
    /// </summary>
    private static void SetCellBlockProperties(
        W.TableCellProperties cellProperties,
        BlockFormatting blockFormatting,
        TextElementFormatting textElementFormatting)
    {
        if (textElementFormatting.BackgroundArgb is { } backgroundArgb)
        {
            cellProperties.Shading = new W.Shading
            {
                Val = W.ShadingPatternValues.Clear,
                Fill = DocxFormatConverter.ToHexColor(backgroundArgb)
            };
        }
        if (cellProperties.TableCellVerticalAlignment is null
            && blockFormatting.VerticalAlignment == VerticalAlignment.Center)
        {
            cellProperties.TableCellVerticalAlignment = new W.TableCellVerticalAlignment
            {
                Val = W.TableVerticalAlignmentValues.Center
            };
        }
        else if (cellProperties.TableCellVerticalAlignment is null
                 && blockFormatting.VerticalAlignment == VerticalAlignment.Bottom)
        {
            cellProperties.TableCellVerticalAlignment = new W.TableCellVerticalAlignment
            {
                Val = W.TableVerticalAlignmentValues.Bottom
            };
        }

        // Borders use the cell's brush or "auto". A thickness whose sides are all zero or less
        // adds no tcBorders.
        if (blockFormatting.BorderThickness is { } thickness)
        {
            var brush = blockFormatting.BorderBrushArgb.HasValue
                ? DocxFormatConverter.ToHexColor(blockFormatting.BorderBrushArgb.Value) : "auto";
            var borders = new W.TableCellBorders();
            if (thickness.Top > 0) borders.TopBorder = MakeBorder<W.TopBorder>(thickness.Top, brush);
            if (thickness.Left > 0) borders.LeftBorder = MakeBorder<W.LeftBorder>(thickness.Left, brush);
            if (thickness.Bottom > 0) borders.BottomBorder = MakeBorder<W.BottomBorder>(thickness.Bottom, brush);
            if (thickness.Right > 0) borders.RightBorder = MakeBorder<W.RightBorder>(thickness.Right, brush);
            if (borders.HasChildren)
                cellProperties.TableCellBorders = borders;
        }

        if (blockFormatting.Padding is { } padding)
        {
            var margins = new W.TableCellMargin();
            if (padding.Top > 0) margins.TopMargin = MakeCellMargin<W.TopMargin>(padding.Top);
            if (padding.Left > 0) margins.LeftMargin = MakeCellMargin<W.LeftMargin>(padding.Left);
            if (padding.Bottom > 0) margins.BottomMargin = MakeCellMargin<W.BottomMargin>(padding.Bottom);
            if (padding.Right > 0) margins.RightMargin = MakeCellMargin<W.RightMargin>(padding.Right);
            if (margins.HasChildren)
                cellProperties.TableCellMargin = margins;
        }
    }

    /// <summary>
    /// DIPs converted to twips, clamped at 0, with dxa units.
    /// </summary>
    private static T MakeCellMargin<T>(double dips) where T : W.TableWidthType, new()
    {
        var twips = Math.Max(0, DocxFormatConverter.ToTwips(dips));
        return new T { Width = twips.ToString(), Type = W.TableWidthUnitValues.Dxa };
    }

    /// <summary>
    /// Stores a margin side in twips as a private attribute. A value that converts to 0 is not
    /// written; negative values are written.
    /// </summary>
    private static void AddSerializerOnlyTableMargin(
        W.TableProperties tableProperties, string attributeName, double valueDips)
    {
        var valueTwips = DocxFormatConverter.ToTwips(valueDips);
        if (valueTwips == 0)
            return;

        tableProperties.SetAttribute(
            new OpenXmlAttribute(AcdPrefix, attributeName, AcdNamespaceUri, valueTwips.ToString()));
    }

    /// <summary>
    /// Invariant decimal form, for example 4294901760 for opaque red, so it reads back
    /// independently of culture.
    /// </summary>
    private static void SetRowBackground(W.TableRow row, uint backgroundArgb)
    {
        row.SetAttribute(new OpenXmlAttribute(
            AcdPrefix, TableRowBackgroundArgbAttributeName, AcdNamespaceUri,
            backgroundArgb.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Encodes columns as "unit:value" pairs joined by ";". Example: a 120-pixel column, a 1-star
    /// column and an auto column give "px:120;star:1;auto:1" (the auto column's stored value
    /// follows the colon). "R" keeps the double round-trippable.
    /// </summary>
    private static void SetColumnDefinitions(W.TableProperties tableProperties, IReadOnlyList<TableColumnWidth> columns)
    {
        if (columns.Count == 0)
            return;

        var definitions = new StringBuilder(columns.Count * 12);
        for (var i = 0; i < columns.Count; i++)
        {
            if (i > 0)
                definitions.Append(';');

            definitions.Append(columns[i].UnitType == GridUnitType.Auto
                ? "auto"
                : (columns[i].UnitType == GridUnitType.Star ? "star" : "px"));
            definitions.Append(':');
            definitions.Append(
                columns[i].Value.ToString("R", CultureInfo.InvariantCulture));
        }

        tableProperties.SetAttribute(
            new OpenXmlAttribute(
                AcdPrefix,
                TableColumnDefinitionsAttributeName,
                AcdNamespaceUri,
                definitions.ToString()));
    }

    /// <summary>
    /// Unknown or null width types map to dxa.
    /// </summary>
    private static W.TableWidthUnitValues ToTableWidthUnit(string? widthType) =>
        widthType switch
        {
            "dxa" => W.TableWidthUnitValues.Dxa,
            "pct" => W.TableWidthUnitValues.Pct,
            "auto" => W.TableWidthUnitValues.Auto,
            "nil" => W.TableWidthUnitValues.Nil,
            _ => W.TableWidthUnitValues.Dxa
        };

    /*
     * Pixel columns keep their own width. Star and auto columns share the
     * width left after the pixel columns: each auto column reserves one
     * share, and star columns split the rest by their weight.
     */
    private static int[] ConvertColumnsToGridTwips(
        TableColumnWidth[]? columns, double totalWidthDip, out bool hasExplicitColumns)
    {
        // The result always has one entry per column, and every entry is at least 1 after the
        // final pass. hasExplicitColumns reports whether any star or auto column was seen.
        var widths = new int[columns?.Length ?? 0];
        hasExplicitColumns = false;
        if (columns is null || columns.Length <= 0)
            return widths;

        // Example: [px 100, star 1, star 3] with 600 DIPs total gives absSum 100, starSum 4 and
        // remaining 500. Each star unit is 125 DIPs, so the star columns get ToTwips(125) and
        // ToTwips(375).
        double absSum = 0;
        double starSum = 0;
        var autoCount = 0;
        for (var i = 0; i < columns.Length; i++)
        {
            var c = columns[i];
            switch (c.UnitType)
            {
                case GridUnitType.Pixel:
                    {
                        var dip = Math.Max(1, c.Value);
                        widths[i] = DocxFormatConverter.ToTwips(dip);
                        absSum += dip;
                        break;
                    }
                case GridUnitType.Star:
                    {
                        hasExplicitColumns = true;
                        starSum += Math.Max(1, c.Value);
                        break;
                    }
                default:
                    {
                        hasExplicitColumns = true;
                        autoCount++;
                        break;
                    }
            }
        }

        // The remaining width never drops below 1 DIP, even when pixel columns exceed the total.
        var remainingDip = Math.Max(1, totalWidthDip - absSum);
        if (starSum > 0)
        {
            var reservedAutoDip = 0.0;
            if (autoCount > 0)
            {
                // Each auto column reserves one star unit's share. Example: [px 100, auto, star 2]
                // with 600 total gives a remaining 500 and a reserve of 500/3 ≈ 166.7; the star
                // gets 333.3 DIPs and the auto gets 166.7.
                reservedAutoDip = Math.Max(1, remainingDip / (autoCount + starSum));
                remainingDip -= reservedAutoDip * autoCount;
            }

            var unitDip = remainingDip / starSum;
            for (var i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                if (column.UnitType == GridUnitType.Star)
                {
                    widths[i] = Math.Max(1, DocxFormatConverter.ToTwips(unitDip * Math.Max(1, column.Value)));
                }
                else if (column.UnitType == GridUnitType.Auto)
                {
                    var share = reservedAutoDip > 0
                        ? reservedAutoDip
                        : Math.Max(1, Math.Round(remainingDip / Math.Max(1, autoCount)));
                    widths[i] = Math.Max(1, DocxFormatConverter.ToTwips(share));
                }
            }
        }
        else if (autoCount > 0)
        {
            // With no star columns, auto columns split the remainder evenly.
            var share = Math.Max(1, remainingDip / autoCount);
            for (var i = 0; i < columns.Length; i++)
            {
                if (columns[i].UnitType == GridUnitType.Auto)
                    widths[i] = Math.Max(1, DocxFormatConverter.ToTwips(share));
            }
        }

        // Guarantees a positive width in every slot, including pixel columns whose conversion gave
        // 0.
        for (var i = 0; i < widths.Length; i++)
        {
            if (widths[i] <= 0)
                widths[i] = 1;
        }

        return widths;
    }

    /// <summary>
    /// Keeps only positive twips; zero, negative and null become null so the next ?? source is
    /// tried.
    /// </summary>
    internal static int? NormalizeTwips(int? twips) =>
        twips is > 0 ? twips : null;

    /// <summary>
    /// Converts only positive, non-NaN DIPs; everything else gives null.
    /// </summary>
    internal static int? ToTwipsOrNull(double? dips) =>
        dips is { } value && !double.IsNaN(value) && value > 0
            ? DocxFormatConverter.ToTwips(value)
            : null;

    /// <summary>
    /// Like ToTwipsOrNull but keeps 0, so a zero margin still counts as given.
    /// </summary>
    internal static int? ToNonNegativeTwipsOrNull(double? dips) =>
        dips is { } value && !double.IsNaN(value) && value >= 0
            ? DocxFormatConverter.ToTwips(value)
            : null;

    /// <summary>
    /// Picks the width used to share out star and auto columns. A positive dxa table width from
    /// metadata goes through TwipsToPoints; otherwise the prepared content width is used when it
    /// exceeds 1, and otherwise the page's fallback content width.
    /// </summary>
    private double ResolveTableWidthDip(
        DocumentSnapshot snapshot, SnapshotNode tableNode, TableMetadata? meta)
    {
        if (meta?.TableWidth is int widthTwips &&
            string.Equals(meta.TableWidthType, "dxa", StringComparison.OrdinalIgnoreCase) &&
            widthTwips > 0)
        {
            return DocxFormatConverter.TwipsToPoints(widthTwips);
        }

        if (_tableContentWidths is not null &&
            _tableContentWidths.TryGetValue(tableNode, out var preparedWidth) &&
            preparedWidth > 1)
        {
            return preparedWidth;
        }
        return ResolveFallbackContentWidth(snapshot);
    }

    /// <summary>
    /// Precomputes each table's available width from the body and from every page band, starting
    /// from the page's writable width.
    /// </summary>
    private void PrepareTableContentWidths(DocumentSnapshot snapshot)
    {
        _tableContentWidths = new Dictionary<SnapshotNode, double>();
        var fallbackWidth = ResolveFallbackContentWidth(snapshot);
        IndexTableWidths(snapshot.Root, fallbackWidth);

        // Headers and footers share the page's content width.
        foreach (var band in snapshot.PageBands)
            IndexTableWidths(band.Content.Root, fallbackWidth);
    }

    /// <summary>
    /// Each node subtracts its own horizontal margins, padding and indents, and lists subtract 48
    /// more before children are visited. Example: with 600 available, a list with no formatting
    /// leaves 552, and a table inside it with 20 left and right margins is stored as 512.
    /// </summary>
    private void IndexTableWidths(SnapshotNode node, double fallbackWidth)
    {
        var containerWidth = Math.Max(1, fallbackWidth - MeasureContainerWidth(node));
        // A list indents its content by a fixed amount.
        if (node.Kind == TextDocumentNodeKind.List)
            containerWidth = Math.Max(1, containerWidth - 48);
        if (node.Kind == TextDocumentNodeKind.Table)
            _tableContentWidths![node] = containerWidth;

        for (var i = 0; i < node.Children.Count; i++)
            IndexTableWidths(node.Children[i], containerWidth);
    }

    // Horizontal space a block's margins, padding and indents take from its content.
    private static double MeasureContainerWidth(SnapshotNode node)
    {
        // Only positive values count; non-block nodes take no width.
        if (node is not BlockSnapshotNode block)
            return 0d;

        var width = 0d;
        if (block.BlockFormatting.Margin is { } margin)
        {
            if (margin.Left > 0) width += margin.Left;
            if (margin.Right > 0) width += margin.Right;
        }
        if (block.BlockFormatting.Padding is { } padding)
        {
            if (padding.Left > 0) width += padding.Left;
            if (padding.Right > 0) width += padding.Right;
        }
        if (node.FormatMetadata is ParagraphFormatMetadata paragraphMetadata)
        {
            if (paragraphMetadata.LeftMargin is > 0)
                width += DocxFormatConverter.TwipsToPoints(paragraphMetadata.LeftMargin.Value);
            if (paragraphMetadata.RightMargin is > 0)
                width += DocxFormatConverter.TwipsToPoints(paragraphMetadata.RightMargin.Value);
        }
        return width;
    }

    // Writable page width; defaults to an A4 page with one-inch margins.
    private static double ResolveFallbackContentWidth(DocumentSnapshot snapshot)
    {
        // Example: PageWidth 1000 that is not fixed, with padding 50 on each side: it is capped at
        // DefaultPageWidthDips, then 100 is subtracted. A fixed width with no padding is returned
        // whole.
        if (snapshot.DocumentFormatting.PageWidth is { } pageWidth &&
            double.IsFinite(pageWidth) && pageWidth > 1)
        {
            var documentPageWidth = pageWidth;
            if (!snapshot.DocumentFormatting.IsPageWidthFixed)
                documentPageWidth = Math.Min(documentPageWidth, DefaultPageWidthDips);
            if (snapshot.DocumentFormatting.PagePadding is { } documentPadding)
            {
                var writableWidth =
                    documentPageWidth - documentPadding.Left - documentPadding.Right;
                if (writableWidth > 1)
                    return writableWidth;
            }
            if (!snapshot.DocumentFormatting.IsPageWidthFixed)
                return DefaultContentWidthDips;
            return documentPageWidth;
        }

        if (snapshot.DocumentFormatting.PagePadding is { } pagePadding)
        {
            var paddedWidth = DefaultPageWidthDips - pagePadding.Left - pagePadding.Right;
            if (paddedWidth > 1)
                return paddedWidth;
        }

        // Body margins are in twips, with 1800 used for a missing side; the result must exceed 15
        // twips before it is converted.
        if (snapshot.Root.FormatMetadata is BodySectionMetadata body)
        {
            var left = body.Left ?? 1800;
            var right = body.Right ?? 1800;
            var contentTwips = 11906 - left - right;
            if (contentTwips > 15)
                return DocxFormatConverter.TwipsToPoints(contentTwips);
        }

        return DefaultContentWidthDips;
    }
}
