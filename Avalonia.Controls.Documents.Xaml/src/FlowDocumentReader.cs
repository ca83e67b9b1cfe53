/*
 * Converts a FlowDocument XML stream into a DocumentSnapshot. It walks a forward-only XmlReader by
 * recursive descent and feeds each element to a DocumentSnapshotBuilder. Each element reader reads
 * its attributes while the reader is still on the start tag, then records that tag's depth and
 * reads until the end tag at the same depth. Elements it does not recognise are skipped whole.
 * Page bands and footnotes are built by swapping in a fresh builder and then adding the finished
 * sub-document to the outer one. Page band names are remembered so that sections read later can
 * refer to them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

/// <summary>
/// Holds mutable reader position and builder state, so one instance parses one stream and is not
/// meant to be shared across threads.
/// </summary>
internal sealed class FlowDocumentReader
{
    /// <summary>
    /// Forward-only source. Every Read call here advances shared position, so a method that returns
    /// must leave the reader on its own element's end tag, or on the start tag if the element is
    /// empty.
    /// </summary>
    private readonly XmlReader _reader;

    /// <summary>
    /// Supplies MaxImageBytes, the limit that decides whether an embedded image is kept.
    /// </summary>
    private readonly DocumentSerializerOptions _options;

    /// <summary>
    /// True while a page band or footnote body is being read. In that state a
    /// FlowDocument.Footnotes element is skipped instead of read.
    /// </summary>
    private bool _inNestedDocument;

    /// <summary>
    /// Not readonly because ReadPageBands and ReadFootnote swap it for a nested builder and restore
    /// the outer one afterwards.
    /// </summary>
    private DocumentSnapshotBuilder _builder;

    /// <summary>
    /// Maps a page band's Name to the id returned by AddPageBand, using case-sensitive ordinal
    /// matching. A later band with the same name overwrites the earlier entry. Sections resolve
    /// names while they are read, so a band can only be referenced by sections that come after it
    /// in the stream.
    /// </summary>
    private readonly Dictionary<string, Guid> _pageBandIds = new(StringComparer.Ordinal);

    /// <summary>
    /// Lets the caller tell a document with no FlowDocument element apart from an empty one,
    /// because ReadDocument builds a snapshot in both cases.
    /// </summary>
    internal bool SawFlowDocument { get; private set; }

    internal FlowDocumentReader(XmlReader xmlReader, DocumentSerializerOptions? options = null)
    {
        _reader = xmlReader ?? throw new ArgumentNullException(nameof(xmlReader));
        _options = options ?? new DocumentSerializerOptions();
        // The root builder is created up front, so an input without a FlowDocument still yields
        // whatever an untouched builder builds.
        _builder = DocumentSnapshotBuilder.Create();
    }

    /// <summary>
    /// Skips every node before the first FlowDocument element, reads that element, then stops. Any
    /// content after it, including a second FlowDocument, is never read.
    /// </summary>
    internal DocumentSnapshot ReadDocument(CancellationToken cancellationToken = default(CancellationToken))
    {
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "FlowDocument")
            {
                SawFlowDocument = true;
                ReadFlowDocument(cancellationToken);
                break;
            }
        }

        return _builder.Build();
    }

    /// <summary>
    /// Document-level formatting is set only when at least one of the four attributes is present;
    /// otherwise the builder keeps its own defaults.
    /// </summary>
    private void ReadFlowDocument(CancellationToken cancellationToken)
    {
        string pagePadding = GetAttribute("PagePadding");
        string pageWidth = GetAttribute("PageWidth");
        string pageHeight = GetAttribute("PageHeight");
        string footnoteNumberFormat = GetAttribute("FootnoteNumberFormat");
        // A width or height counts as fixed exactly when the attribute is given. For example,
        // PageWidth="800" with no PageHeight gives PageWidth 800 fixed and PageHeight null, not
        // fixed. The footnote format is parsed even when it is null, so the converter supplies its
        // own default.
        if (pagePadding != null || pageWidth != null || pageHeight != null || footnoteNumberFormat != null)
        {
            _builder.SetDocumentFormatting(new DocumentFormatting
            {
                PagePadding = ((pagePadding != null) ? new Avalonia.Thickness?(FlowDocumentStringConverters.ParseThickness(pagePadding)) : ((Avalonia.Thickness?)null)),
                PageWidth = ((pageWidth != null) ? new double?(FlowDocumentStringConverters.ParseDouble(pageWidth)) : ((double?)null)),
                IsPageWidthFixed = (pageWidth != null),
                PageHeight = ((pageHeight != null) ? new double?(FlowDocumentStringConverters.ParseDouble(pageHeight)) : ((double?)null)),
                IsPageHeightFixed = (pageHeight != null),
                FootnoteNumberFormat = FlowDocumentStringConverters.ParseFootnoteNumberFormat(footnoteNumberFormat)
            });
        }

        // A self-closing FlowDocument has no end tag, so running the depth loop on it would
        // swallow the following nodes.
        if (!_reader.IsEmptyElement)
        {
            ReadBlocks(cancellationToken);
        }
    }

    /// <summary>
    /// Returns one entry per name in PageBandNames, in that order, with null for attributes that
    /// are absent. The array position later decides the header or footer slot.
    /// </summary>
    private string[] ReadPageBandReferenceNames()
    {
        string[] names = new string[FlowDocumentStringConverters.PageBandNames.Length];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = GetAttribute(FlowDocumentStringConverters.PageBandNames[i]);
        }

        return names;
    }

    /// <summary>
    /// Names that are null or not yet registered in _pageBandIds are ignored. Each match is folded
    /// into the result with With, so any slots left unmatched keep their default.
    /// </summary>
    private PageBandReferences ResolvePageBandReferences(string[] names)
    {
        PageBandReferences result = default(PageBandReferences);
        for (int i = 0; i < names.Length; i++)
        {
            string key = names[i];
            if (key != null && _pageBandIds.TryGetValue(key, out var value))
            {
                var (role, rule) = GetPageBandSlot(i);
                result = result.With(role, rule, value);
            }
        }

        return result;
    }

    /// <summary>
    /// Even indices are headers and odd ones are footers. Indices 0 and 1 apply to all pages; 2 and
    /// above apply to the first page. For example, index 3 gives (Footer, FirstPage).
    /// </summary>
    private static (PageBandRole, PageBandRule) GetPageBandSlot(int index)
    {
        return ((index % 2 == 0) ? PageBandRole.Header : PageBandRole.Footer, (index >= 2) ? PageBandRule.FirstPage : PageBandRule.AllPages);
    }

    /// <summary>
    /// Matching ignores case. An absent attribute or text Enum.TryParse rejects yields
    /// defaultValue. Enum.TryParse also accepts numeric text, so "1" maps to the member with that
    /// value.
    /// </summary>
    private TEnum ParseEnumAttribute<TEnum>(string name, TEnum defaultValue) where TEnum : struct, Enum
    {
        string text = GetAttribute(name);
        return (text != null && Enum.TryParse<TEnum>(text, ignoreCase: true, out var result)) ? result : defaultValue;
    }

    /// <summary>
    /// Each PageBand child becomes its own snapshot. Any other child element is skipped.
    /// </summary>
    private void ReadPageBands(CancellationToken cancellationToken)
    {
        if (_reader.IsEmptyElement)
        {
            return;
        }

        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            if (_reader.LocalName != "PageBand")
            {
                SkipElement();
                continue;
            }

            string text = GetAttribute("Name");
            // A missing or unparsable Role falls back to Header, and a missing or unparsable Rule
            // falls back to Default.
            PageBandRole role = this.ParseEnumAttribute("Role", PageBandRole.Header);
            PageBandRule rule = this.ParseEnumAttribute("Rule", PageBandRule.Default);
            // Captured now because ReadBlocks moves the reader off the start tag.
            bool isEmptyElement = _reader.IsEmptyElement;
            // Saves the outer builder. Blocks inside the band go to a builder created for the
            // PageBand kind and do not enter the main body.
            DocumentSnapshotBuilder documentSnapshotBuilder = _builder;
            _builder = DocumentSnapshotBuilder.Create(TextDocumentNodeKind.PageBand);
            // Set before reading the body so that footnote collections inside the band are
            // skipped. It is reset to false, not to its previous value, once the body is read.
            _inNestedDocument = true;
            if (!isEmptyElement)
            {
                ReadBlocks(cancellationToken);
            }

            _inNestedDocument = false;
            DocumentSnapshot document = _builder.Build();
            _builder = documentSnapshotBuilder;
            // The outer builder is restored before AddPageBand, so the band is attached to the
            // document that contains it. The id it returns is what sections resolve to by name.
            _builder.AddPageBand(document, role, rule, out var pageBandId, text);
            if (text != null)
            {
                _pageBandIds[text] = pageBandId;
            }
        }
    }

    /// <summary>
    /// Dispatches each child element of the current start tag to ReadBlock. Text and other
    /// non-element nodes between blocks are ignored. Callers must make sure the current element is
    /// not self-closing.
    /// </summary>
    private void ReadBlocks(CancellationToken cancellationToken)
    {
        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType == XmlNodeType.Element)
            {
                ReadBlock(cancellationToken);
            }
        }
    }

    /// <summary>
    /// Unknown block elements and BlockUIContainer are skipped together with their whole subtree.
    /// This keeps the reader aligned for the caller's depth loop.
    /// </summary>
    private void ReadBlock(CancellationToken cancellationToken)
    {
        switch (_reader.LocalName)
        {
            case "Paragraph":
                ReadParagraph(cancellationToken);
                break;
            case "Section":
                this.ReadSection(cancellationToken);
                break;
            case "FlowDocument.PageBands":
                ReadPageBands(cancellationToken);
                break;
            case "List":
                ReadList(cancellationToken);
                break;
            case "Table":
                ReadTable(cancellationToken);
                break;
            case "BlockUIContainer":
                SkipElement();
                break;
            // Footnotes are read only at the top level. In a page band or footnote body they are
            // discarded.
            case "FlowDocument.Footnotes":
                if (_inNestedDocument)
                {
                    SkipElement();
                }
                else
                {
                    ReadFootnotes(cancellationToken);
                }
                break;
            default:
                SkipElement();
                break;
        }
    }

    /// <summary>
    /// All attributes are read first, because ReadParagraphInlines advances past the start tag and
    /// they can no longer be read after that.
    /// </summary>
    private void ReadParagraph(CancellationToken cancellationToken)
    {
        TextElementFormatting elementFormatting = this.ReadTextElementFormatting();
        BlockFormatting blockFormatting = this.ReadBlockFormatting();
        bool isEmptyElement = _reader.IsEmptyElement;
        // Opens the paragraph before its formatting is set and before inline children arrive. No
        // matching end call is made; the paragraph's extent is left to the builder.
        _builder.AddParagraph();
        _builder.SetParagraphFormatting(blockFormatting);
        _builder.SetParagraphTextElementFormatting(elementFormatting);
        if (!isEmptyElement)
        {
            this.ReadParagraphInlines(cancellationToken);
        }
    }

    /// <summary>
    /// Unlike paragraphs, sections are bracketed by StartSection and EndSection, so nested blocks
    /// read in between belong to the section. EndSection runs even when the element is
    /// self-closing.
    /// </summary>
    private void ReadSection(CancellationToken cancellationToken)
    {
        TextElementFormatting elementFormatting = this.ReadTextElementFormatting();
        BlockFormatting blockFormatting = this.ReadBlockFormatting();
        SectionPageSetup pageSetup = this.ReadSectionPageSetup();
        string[] references = ReadPageBandReferenceNames();
        bool isEmptyElement = _reader.IsEmptyElement;
        _builder.StartSection(blockFormatting, elementFormatting, pageSetup);
        // Names are resolved now, against the page bands already registered. A band declared later
        // does not affect this section.
        _builder.SetSectionPageBandReferences(ResolvePageBandReferences(references));
        if (!isEmptyElement)
        {
            ReadBlocks(cancellationToken);
        }

        _builder.EndSection();
    }

    /// <summary>
    /// Only Footnote children are read; every other element is skipped with its subtree.
    /// </summary>
    private void ReadFootnotes(CancellationToken cancellationToken)
    {
        if (_reader.IsEmptyElement)
        {
            return;
        }

        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType == XmlNodeType.Element)
            {
                if (_reader.LocalName != "Footnote")
                {
                    SkipElement();
                }
                else
                {
                    this.ReadFootnote(cancellationToken);
                }
            }
        }
    }

    private void ReadFootnote(CancellationToken cancellationToken)
    {
        // A missing or non-integer NoteId leaves the id at 0, because int.TryParse returns false
        // and sets its output to zero.
        int.TryParse(GetAttribute("NoteId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result);
        string text = GetAttribute("Label");
        bool isEmptyElement = _reader.IsEmptyElement;
        // Follows the same builder swap as page bands: the footnote body goes into its own
        // Footnote-kind snapshot and is then added to the outer builder.
        DocumentSnapshotBuilder documentSnapshotBuilder = _builder;
        _builder = DocumentSnapshotBuilder.Create(TextDocumentNodeKind.Footnote);
        _inNestedDocument = true;
        if (!isEmptyElement)
        {
            ReadBlocks(cancellationToken);
        }

        _inNestedDocument = false;
        DocumentSnapshot footnoteDocument = _builder.Build();
        _builder = documentSnapshotBuilder;
        // An empty Label is passed as null, so an empty string and a missing Label end up the
        // same.
        _builder.AddFootnote(result, footnoteDocument, string.IsNullOrEmpty(text) ? null : text);
    }

    /// <summary>
    /// With none of the three attributes present this returns the default setup. Otherwise only the
    /// attributes that are present get values and the rest stay null.
    /// </summary>
    private SectionPageSetup ReadSectionPageSetup()
    {
        string pageWidth = GetAttribute("PageWidth");
        string pageHeight = GetAttribute("PageHeight");
        string pagePadding = GetAttribute("PagePadding");
        if (pageWidth == null && pageHeight == null && pagePadding == null)
        {
            return default(SectionPageSetup);
        }

        return new SectionPageSetup
        {
            PageWidth = ((pageWidth != null) ? new double?(FlowDocumentStringConverters.ParseDouble(pageWidth)) : ((double?)null)),
            PageHeight = ((pageHeight != null) ? new double?(FlowDocumentStringConverters.ParseDouble(pageHeight)) : ((double?)null)),
            PagePadding = ((pagePadding != null) ? new Avalonia.Thickness?(FlowDocumentStringConverters.ParseThickness(pagePadding)) : ((Avalonia.Thickness?)null))
        };
    }

    /// <summary>
    /// Same depth loop as ReadBlocks, but children are read as inline content of the paragraph just
    /// added.
    /// </summary>
    private void ReadParagraphInlines(CancellationToken cancellationToken)
    {
        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType == XmlNodeType.Element)
            {
                ReadParagraphInline(cancellationToken);
            }
        }
    }

    /// <summary>
    /// Two elements are special at paragraph level. RichRun is appended straight to the builder as
    /// text, and RichPageBreak becomes a builder page break. Everything else goes through
    /// ReadInline to build a draft tree.
    /// </summary>
    private void ReadParagraphInline(CancellationToken cancellationToken)
    {
        switch (_reader.LocalName)
        {
            case "RichRun":
                ReadParagraphRun();
                return;
            case "RichPageBreak":
                _builder.AddPageBreak();
                SkipElement();
                return;
        }

        InlineDraft inlineDraft = ReadInline(cancellationToken);
        // ReadInline returns null for unknown elements and for images it rejects, and those add
        // nothing.
        if (inlineDraft != null)
        {
            _builder.AddInline(inlineDraft);
        }
    }

    /// <summary>
    /// A run without text, or with an empty Text, adds nothing to the paragraph. Its formatting is
    /// still read but then dropped.
    /// </summary>
    private void ReadParagraphRun()
    {
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        InlineFormatting formatting = ReadInlineFormatting();
        string text = GetAttribute("Text");
        bool isEmptyElement = _reader.IsEmptyElement;
        if (text != null && text.Length > 0)
        {
            _builder.AddRun(text.AsMemory(), formatting, elementFormatting);
        }

        if (isEmptyElement)
        {
            return;
        }

        // The run's text comes only from the Text attribute, so any child content is read past and
        // ignored. This loop does not check for cancellation.
        int depth = _reader.Depth;
        while (_reader.Read())
        {
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Image bytes are base64 text held in the element's content. Width and Height are NaN when
    /// absent, and MimeType defaults to application/octet-stream.
    /// </summary>
    private InlineDraft ReadImage()
    {
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        InlineFormatting formatting = ReadInlineFormatting();
        string mimeType = GetAttribute("MimeType") ?? "application/octet-stream";
        string widthText = GetAttribute("Width");
        string heightText = GetAttribute("Height");
        string altText = GetAttribute("AltText");
        string sourceUri = GetAttribute("SourceUri");
        // Captured before the content loop below moves the reader off the start tag.
        bool isEmptyElement = _reader.IsEmptyElement;
        double width = ((widthText != null) ? FlowDocumentStringConverters.ParseDouble(widthText) : double.NaN);
        double height = ((heightText != null) ? FlowDocumentStringConverters.ParseDouble(heightText) : double.NaN);
        string base64Text = null;
        if (!isEmptyElement)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int depth = _reader.Depth;
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
                {
                    break;
                }

                XmlNodeType nodeType = _reader.NodeType;
                // Whitespace nodes are appended too. Convert.FromBase64String ignores whitespace
                // characters, so line-wrapped base64 still decodes.
                if (nodeType == XmlNodeType.Text || nodeType == XmlNodeType.CDATA || nodeType == XmlNodeType.Whitespace || nodeType == XmlNodeType.SignificantWhitespace)
                {
                    stringBuilder.Append(_reader.Value);
                }
            }

            base64Text = stringBuilder.ToString();
        }

        // With no content, or content that is only whitespace, the image keeps an empty byte array
        // and is still created.
        byte[] imageBytes = Array.Empty<byte>();
        if (!string.IsNullOrWhiteSpace(base64Text))
        {
            try
            {
                imageBytes = Convert.FromBase64String(base64Text);
            }
            catch (FormatException)
            {
                // Malformed base64 drops the image entirely instead of creating one with partial
                // data.
                return null;
            }

            // The limit is checked after the whole payload has been decoded. For example, with
            // MaxImageBytes 1000 a 1001-byte image is dropped, while a 1000-byte image is kept.
            // When no limit is set, nothing is dropped.
            long? maxImageBytes = _options.MaxImageBytes;
            if (maxImageBytes.HasValue && imageBytes.Length > maxImageBytes.GetValueOrDefault())
            {
                return null;
            }
        }
        ImageInlineDraft imageInlineDraft = new ImageInlineDraft(imageBytes, mimeType, width, height, altText)
        {
            Formatting = formatting,
            ElementFormatting = elementFormatting
        };
        // An empty SourceUri is stored as null.
        imageInlineDraft.SourceUri = (string.IsNullOrEmpty(sourceUri) ? null : sourceUri);
        return imageInlineDraft;
    }

    /// <summary>
    /// Builds nested inline content recursively into parent.Inlines. Unknown children, and images
    /// that were rejected, are left out.
    /// </summary>
    private void ReadChildInlines(InlineDraft parent, CancellationToken cancellationToken)
    {
        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            InlineDraft inlineDraft = ReadInline(cancellationToken);
            if (inlineDraft != null)
            {
                parent.Inlines.Add(inlineDraft);
            }
        }
    }

    /// <summary>
    /// Each branch consumes its element up to its end tag, or leaves the reader on it if it is
    /// self-closing, so the caller's loop stays aligned.
    /// </summary>
    private InlineDraft ReadInline(CancellationToken cancellationToken)
    {
        InlineDraft result;
        switch (_reader.LocalName)
        {
            case "RichRun":
                result = this.ReadRun();
                break;
            case "RichBold":
                result = this.ReadSpan(TextDocumentNodeKind.Bold, cancellationToken);
                break;
            case "RichItalic":
                result = this.ReadSpan(TextDocumentNodeKind.Italic, cancellationToken);
                break;
            case "RichUnderline":
                result = this.ReadSpan(TextDocumentNodeKind.Underline, cancellationToken);
                break;
            case "RichSuperscript":
                result = this.ReadSpan(TextDocumentNodeKind.Superscript, cancellationToken);
                break;
            case "RichSubscript":
                result = this.ReadSpan(TextDocumentNodeKind.Subscript, cancellationToken);
                break;
            case "RichSpan":
                result = this.ReadSpan(TextDocumentNodeKind.Span, cancellationToken);
                break;
            case "RichHyperlink":
                result = this.ReadHyperlink(cancellationToken);
                break;
            case "RichLineBreak":
                result = this.ReadLineBreak();
                break;
            // Inside nested inline content a RichPageBreak produces the same draft as
            // RichLineBreak. Only at paragraph level does it reach AddPageBreak.
            case "RichPageBreak":
                result = this.ReadLineBreak();
                break;
            case "RichImage":
                result = this.ReadImage();
                break;
            case "RichPageNumberField":
                result = this.ReadPageNumberField();
                break;
            case "RichFootnoteReference":
                result = this.ReadFootnoteReference();
                break;
            default:
                result = this.SkipUnknownInline();
                break;
        }

        return result;
    }

    /// <summary>
    /// This Enum.TryParse is case-sensitive, unlike ParseEnumAttribute. An absent or unmatched Kind
    /// gives PageNumber.
    /// </summary>
    private InlineDraft ReadPageNumberField()
    {
        string text = GetAttribute("Kind");
        PageNumberFieldKind kind = ((text != null && Enum.TryParse<PageNumberFieldKind>(text, out var result)) ? result : PageNumberFieldKind.PageNumber);
        SkipElement();
        return new PageNumberFieldInlineDraft(kind);
    }

    /// <summary>
    /// A missing or invalid NoteId gives 0. Any content inside the element is skipped.
    /// </summary>
    private InlineDraft ReadFootnoteReference()
    {
        int.TryParse(GetAttribute("NoteId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result);
        SkipElement();
        return new FootnoteReferenceInlineDraft(result);
    }

    /// <summary>
    /// Unlike the paragraph-level run, a missing Text becomes an empty string and the run is still
    /// created. Child content is ignored.
    /// </summary>
    private InlineDraft ReadRun()
    {
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        InlineFormatting formatting = ReadInlineFormatting();
        string text = GetAttribute("Text") ?? string.Empty;
        if (!_reader.IsEmptyElement)
        {
            int depth = _reader.Depth;
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
                {
                    break;
                }
            }
        }

        return new RunInlineDraft(text, formatting, elementFormatting);
    }

    /// <summary>
    /// The span draft is created before its children are read, so ReadChildInlines can append to it
    /// directly.
    /// </summary>
    private InlineDraft ReadSpan(TextDocumentNodeKind kind, CancellationToken cancellationToken)
    {
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        InlineFormatting formatting = ReadInlineFormatting();
        bool isEmptyElement = _reader.IsEmptyElement;
        InlineDraft inlineDraft = CreateSpanDraft(kind, formatting, elementFormatting);
        if (!isEmptyElement)
        {
            ReadChildInlines(inlineDraft, cancellationToken);
        }

        return inlineDraft;
    }

    /// <summary>
    /// NavigateUri is read as is and may be null.
    /// </summary>
    private InlineDraft ReadHyperlink(CancellationToken cancellationToken)
    {
        string navigateUri = GetAttribute("NavigateUri");
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        InlineFormatting formatting = ReadInlineFormatting();
        bool isEmptyElement = _reader.IsEmptyElement;
        HyperlinkInlineDraft hyperlinkInlineDraft = new HyperlinkInlineDraft(navigateUri, formatting, elementFormatting);
        if (!isEmptyElement)
        {
            this.ReadChildInlines(hyperlinkInlineDraft, cancellationToken);
        }

        return hyperlinkInlineDraft;
    }

    private InlineDraft ReadLineBreak()
    {
        SkipElement();
        return new LineBreakInlineDraft(false);
    }

    private InlineDraft SkipUnknownInline()
    {
        SkipElement();
        return null;
    }

    /// <summary>
    /// Bold, Italic, Underline, Superscript and Subscript get their own draft types. Any other
    /// kind, including Span, gives a plain SpanInlineDraft.
    /// </summary>
    private static InlineDraft CreateSpanDraft(TextDocumentNodeKind kind, InlineFormatting formatting, TextElementFormatting elementFormatting = default(TextElementFormatting))
    {
        if (kind == TextDocumentNodeKind.Bold)
        {
            return new BoldInlineDraft
            {
                Formatting = formatting,
                ElementFormatting = elementFormatting
            };
        }

        if (kind == TextDocumentNodeKind.Italic)
        {
            return new ItalicInlineDraft
            {
                Formatting = formatting,
                ElementFormatting = elementFormatting
            };
        }

        if (kind == TextDocumentNodeKind.Underline)
        {
            return new UnderlineInlineDraft
            {
                Formatting = formatting,
                ElementFormatting = elementFormatting
            };
        }

        if (kind == TextDocumentNodeKind.Superscript)
        {
            return new SuperscriptInlineDraft
            {
                Formatting = formatting,
                ElementFormatting = elementFormatting
            };
        }

        if (kind == TextDocumentNodeKind.Subscript)
        {
            return new SubscriptInlineDraft
            {
                Formatting = formatting,
                ElementFormatting = elementFormatting
            };
        }

        return new SpanInlineDraft(formatting, elementFormatting);
    }

    /// <summary>
    /// Each attribute that is present fills one nullable field and the rest stay null. Each value
    /// is copied out, changed and written back to result.
    /// </summary>
    private BlockFormatting ReadBlockFormatting()
    {
        BlockFormatting result = default(BlockFormatting);
        string text = GetAttribute("TextAlignment");
        bool breakPageBefore;
        bool keepTogether;
        bool keepWithNext;
        bool widowControl;
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.TextAlignment = new Avalonia.Media.TextAlignment?(FlowDocumentStringConverters.ParseTextAlignment(text));
            result = blockFormatting;
        }

        text = GetAttribute("BreakPageBefore");
        // The three keep and break flags are recorded only when they parse as true. "False" or
        // unparsable text leaves them null, the same as omitting them.
        if (text != null && bool.TryParse(text, out breakPageBefore) && breakPageBefore)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.PageBreakBefore = new bool?(true);
            result = blockFormatting;
        }

        text = GetAttribute("KeepTogether");
        if (text != null && bool.TryParse(text, out keepTogether) && keepTogether)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.KeepTogether = new bool?(true);
            result = blockFormatting;
        }

        text = GetAttribute("KeepWithNext");
        if (text != null && bool.TryParse(text, out keepWithNext) && keepWithNext)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.KeepWithNext = new bool?(true);
            result = blockFormatting;
        }

        text = GetAttribute("WidowControl");
        // WidowControl is the opposite case: it is recorded only when it parses as false. "True"
        // leaves it null.
        if (text != null && bool.TryParse(text, out widowControl) && !widowControl)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.WidowControl = new bool?(false);
            result = blockFormatting;
        }

        text = GetAttribute("LineHeight");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.LineHeight = new double?(FlowDocumentStringConverters.ParseDouble(text));
            result = blockFormatting;
        }

        text = GetAttribute("TextIndent");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.TextIndent = new double?(FlowDocumentStringConverters.ParseDouble(text));
            result = blockFormatting;
        }

        text = GetAttribute("Margin");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.Margin = new Avalonia.Thickness?(FlowDocumentStringConverters.ParseThickness(text));
            result = blockFormatting;
        }

        text = GetAttribute("Padding");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.Padding = new Avalonia.Thickness?(FlowDocumentStringConverters.ParseThickness(text));
            result = blockFormatting;
        }

        text = GetAttribute("BorderThickness");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.BorderThickness = new Avalonia.Thickness?(FlowDocumentStringConverters.ParseThickness(text));
            result = blockFormatting;
        }

        text = GetAttribute("BorderBrush");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.BorderBrushArgb = new uint?(FlowDocumentStringConverters.ParseColor(text));
            result = blockFormatting;
        }

        text = GetAttribute("FlowDirection");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            blockFormatting.FlowDirection = new Avalonia.Media.FlowDirection?(FlowDocumentStringConverters.ParseFlowDirection(text));
            result = blockFormatting;
        }

        text = GetAttribute("TabStopPositions");
        if (text != null)
        {
            BlockFormatting blockFormatting = result;
            // The whole list of tab stop positions is parsed by the converter into one value.
            blockFormatting.TabStopPositions = FlowDocumentStringConverters.ParseDoubles(text);
            result = blockFormatting;
        }

        return result;
    }

    /// <summary>
    /// Same pattern as ReadBlockFormatting. Every field here is nullable and stays null when its
    /// attribute is absent.
    /// </summary>
    private TextElementFormatting ReadTextElementFormatting()
    {
        TextElementFormatting result = default(TextElementFormatting);
        string text = GetAttribute("FontWeight");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.FontWeight = new Avalonia.Media.FontWeight?(FlowDocumentStringConverters.ParseFontWeight(text));
            result = textElementFormatting;
        }

        text = GetAttribute("FontStyle");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.FontStyle = new Avalonia.Media.FontStyle?(FlowDocumentStringConverters.ParseFontStyle(text));
            result = textElementFormatting;
        }

        text = GetAttribute("FontStretch");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.FontStretch = new Avalonia.Media.FontStretch?(FlowDocumentStringConverters.ParseFontStretch(text));
            result = textElementFormatting;
        }

        text = GetAttribute("FontSize");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.FontSize = new double?(FlowDocumentStringConverters.ParseDouble(text));
            result = textElementFormatting;
        }

        text = GetAttribute("FontFamily");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            // The font family name is kept as given, with no parsing.
            textElementFormatting.FontFamily = text;
            result = textElementFormatting;
        }

        text = GetAttribute("Foreground");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.ForegroundArgb = new uint?(FlowDocumentStringConverters.ParseColor(text));
            result = textElementFormatting;
        }

        text = GetAttribute("Background");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.BackgroundArgb = new uint?(FlowDocumentStringConverters.ParseColor(text));
            result = textElementFormatting;
        }

        text = GetAttribute("LetterSpacing");
        if (text != null)
        {
            TextElementFormatting textElementFormatting = result;
            textElementFormatting.LetterSpacing = new double?(FlowDocumentStringConverters.ParseDouble(text));
            result = textElementFormatting;
        }

        return result;
    }

    /// <summary>
    /// Reads inline-only attributes. Runs, spans, hyperlinks and images call it next to
    /// ReadTextElementFormatting.
    /// </summary>
    private InlineFormatting ReadInlineFormatting()
    {
        InlineFormatting result = default(InlineFormatting);
        string text = GetAttribute("TextDecorations");
        if (text != null)
        {
            InlineFormatting inlineFormatting = result;
            inlineFormatting.TextDecorations = new TextDecorationFlags?(FlowDocumentStringConverters.ParseTextDecorations(text));
            result = inlineFormatting;
        }

        text = GetAttribute("UnderlineStyle");
        if (text != null)
        {
            InlineFormatting inlineFormatting = result;
            inlineFormatting.UnderlineStyle = new UnderlineStyle?(FlowDocumentStringConverters.ParseUnderlineStyle(text));
            result = inlineFormatting;
        }

        text = GetAttribute("BaselineAlignment");
        if (text != null)
        {
            InlineFormatting inlineFormatting = result;
            inlineFormatting.BaselineAlignment = new Avalonia.Media.BaselineAlignment?(FlowDocumentStringConverters.ParseBaselineAlignment(text));
            result = inlineFormatting;
        }

        return result;
    }

    /// <summary>
    /// XmlReader.GetAttribute returns null when the attribute is absent. Every null check in this
    /// class depends on that.
    /// </summary>
    private string GetAttribute(string name)
    {
        return _reader.GetAttribute(name);
    }

    /// <summary>
    /// For a self-closing element it does nothing, because the caller's next Read already moves
    /// past it. Otherwise it stops on the matching end tag, so nested elements with the same name
    /// do not end it early.
    /// </summary>
    private void SkipElement()
    {
        if (_reader.IsEmptyElement)
        {
            return;
        }

        int depth = _reader.Depth;
        while (_reader.Read())
        {
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }
        }
    }

    /// <summary>
    /// A missing MarkerStyle gives Disc. A missing or non-integer StartIndex gives 1.
    /// </summary>
    private void ReadList(CancellationToken cancellationToken)
    {
        string markerStyle = GetAttribute("MarkerStyle");
        string startIndexText = GetAttribute("StartIndex");
        TextMarkerStyle style = ((markerStyle != null) ? FlowDocumentStringConverters.ParseTextMarkerStyle(markerStyle) : TextMarkerStyle.Disc);
        int startIndex = ((startIndexText != null && int.TryParse(startIndexText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedStartIndex)) ? parsedStartIndex : 1);
        bool isEmptyElement = _reader.IsEmptyElement;
        // StartList and EndList bracket the items and are both called even for a self-closing
        // list. Children other than ListItem are skipped.
        _builder.StartList(style, startIndex);
        if (!isEmptyElement)
        {
            int depth = _reader.Depth;
            while (_reader.Read())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
                {
                    break;
                }

                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (_reader.LocalName == "ListItem")
                    {
                        ReadListItem(cancellationToken);
                    }
                    else
                    {
                        SkipElement();
                    }
                }
            }
        }

        _builder.EndList();
    }

    /// <summary>
    /// Each item reads its children as blocks, so an item can hold paragraphs, nested lists or
    /// tables. AddListItem opens the item with no matching end call here.
    /// </summary>
    private void ReadListItem(CancellationToken cancellationToken)
    {
        BlockFormatting formatting = ReadBlockFormatting();
        bool isEmptyElement = _reader.IsEmptyElement;
        _builder.AddListItem();
        _builder.SetListItemFormatting(formatting);
        if (!isEmptyElement)
        {
            ReadBlocks(cancellationToken);
        }
    }

    private void ReadTable(CancellationToken cancellationToken)
    {
        BlockFormatting formatting = ReadBlockFormatting();
        string insideBorderWidth = GetAttribute("InsideBorderWidth");
        string insideBorderBrush = GetAttribute("InsideBorderBrush");
        bool isEmptyElement = _reader.IsEmptyElement;
        _builder.StartTable();
        _builder.SetTableBlockFormatting(formatting);
        // Interior borders are set when either attribute is present. A missing width becomes 0.0
        // and a missing brush stays null. For example, InsideBorderBrush alone gives width 0.0
        // together with that colour.
        if (insideBorderWidth != null || insideBorderBrush != null)
        {
            _builder.SetTableInteriorBorders((insideBorderWidth != null) ? FlowDocumentStringConverters.ParseDouble(insideBorderWidth) : 0.0, (insideBorderBrush != null) ? new uint?(FlowDocumentStringConverters.ParseColor(insideBorderBrush)) : ((uint?)null));
        }

        if (!isEmptyElement)
        {
            int depth = _reader.Depth;
            while (_reader.Read())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
                {
                    break;
                }

                if (_reader.NodeType == XmlNodeType.Element)
                {
                    // Rows may appear either inside TableRowGroup or directly under Table, and
                    // both lead to ReadTableRow.
                    switch (_reader.LocalName)
                    {
                        case "Table.Columns":
                            ReadTableColumns(cancellationToken);
                            break;
                        case "TableRowGroup":
                            ReadTableRowGroup(cancellationToken);
                            break;
                        case "TableRow":
                            ReadTableRow(cancellationToken);
                            break;
                        default:
                            SkipElement();
                            break;
                    }
                }
            }
        }

        _builder.EndTable();
    }

    /// <summary>
    /// Collects one width for each TableColumn that has a Width attribute. A column without one
    /// contributes no entry. ApplyTableColumns is called only when at least one width was found.
    /// </summary>
    private void ReadTableColumns(CancellationToken cancellationToken)
    {
        if (_reader.IsEmptyElement)
        {
            return;
        }

        List<TableColumnWidth> list = new List<TableColumnWidth>();
        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "TableColumn")
            {
                string text = GetAttribute("Width");
                if (text != null)
                {
                    list.Add(ParseColumnWidth(text));
                }

                if (!_reader.IsEmptyElement)
                {
                    SkipElement();
                }
            }
        }

        if (list.Count > 0)
        {
            _builder.ApplyTableColumns(list);
        }
    }

    /// <summary>
    /// Examples: "auto" gives (1, Auto), "2.5*" gives (2.5, Star), a bare "*" gives (1, Star), and
    /// "120" gives (120, Pixel).
    /// </summary>
    private static TableColumnWidth ParseColumnWidth(string value)
    {
        if (string.Equals(value, "Auto", StringComparison.OrdinalIgnoreCase))
        {
            return new TableColumnWidth(1.0, Avalonia.Controls.GridUnitType.Auto);
        }

        if (value.EndsWith("*"))
        {
            string text = value.Substring(0, value.Length - 1);
            return new TableColumnWidth((text.Length == 0) ? 1.0 : FlowDocumentStringConverters.ParseDouble(text), Avalonia.Controls.GridUnitType.Star);
        }

        return new TableColumnWidth(FlowDocumentStringConverters.ParseDouble(value), Avalonia.Controls.GridUnitType.Pixel);
    }

    /// <summary>
    /// The group produces no builder call of its own, so its rows are added to the table in the
    /// same way as rows placed directly under Table.
    /// </summary>
    private void ReadTableRowGroup(CancellationToken cancellationToken)
    {
        if (_reader.IsEmptyElement)
        {
            return;
        }

        int depth = _reader.Depth;
        while (_reader.Read())
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
            {
                break;
            }

            if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "TableRow")
            {
                ReadTableRow(cancellationToken);
            }
            else if (_reader.NodeType == XmlNodeType.Element)
            {
                SkipElement();
            }
        }
    }

    private void ReadTableRow(CancellationToken cancellationToken)
    {
        TextElementFormatting format = ReadTextElementFormatting();
        // MinHeight is passed to SetTableRowHeight only when present; otherwise the builder's row
        // height is left alone.
        string text = GetAttribute("MinHeight");
        bool isEmptyElement = _reader.IsEmptyElement;
        _builder.StartTableRow();
        _builder.SetTableRowTextElementFormatting(format);
        if (text != null)
        {
            _builder.SetTableRowHeight(FlowDocumentStringConverters.ParseDouble(text));
        }

        if (!isEmptyElement)
        {
            int depth = _reader.Depth;
            while (_reader.Read())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (_reader.NodeType == XmlNodeType.EndElement && _reader.Depth == depth)
                {
                    break;
                }

                if (_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "TableCell")
                {
                    ReadTableCell(cancellationToken);
                }
                else if (_reader.NodeType == XmlNodeType.Element)
                {
                    SkipElement();
                }
            }
        }

        _builder.EndTableRow();
    }

    /// <summary>
    /// Cell attributes are split across two builder calls. Background, taken from the text element
    /// formatting, also becomes the cell background. Border thickness, brush and padding from the
    /// block formatting become cell borders.
    /// </summary>
    private void ReadTableCell(CancellationToken cancellationToken)
    {
        TextElementFormatting elementFormatting = ReadTextElementFormatting();
        BlockFormatting blockFormatting = ReadBlockFormatting();
        string columnSpan = GetAttribute("ColumnSpan");
        string rowSpan = GetAttribute("RowSpan");
        string verticalAlignment = GetAttribute("VerticalAlignment");
        bool isEmptyElement = _reader.IsEmptyElement;
        _builder.StartTableCell();
        if (elementFormatting.BackgroundArgb.HasValue)
        {
            _builder.SetTableCellBackground(elementFormatting.BackgroundArgb.Value);
        }

        _builder.SetTableCellTextElementFormatting(elementFormatting);
        // The border call happens when any one of the three values is set, and the ones that are
        // absent are passed as null.
        if (blockFormatting.BorderThickness.HasValue || blockFormatting.BorderBrushArgb.HasValue || blockFormatting.Padding.HasValue)
        {
            _builder.SetTableCellBorders(blockFormatting.BorderThickness, blockFormatting.BorderBrushArgb, blockFormatting.Padding);
        }

        // If either span attribute is present both are set. The one that is missing, or invalid,
        // falls back to 1 through ParseSpan.
        if (columnSpan != null || rowSpan != null)
        {
            _builder.SetTableCellSpan(ParseSpan(columnSpan), ParseSpan(rowSpan));
        }

        if (verticalAlignment != null)
        {
            _builder.SetTableCellVerticalAlignment(FlowDocumentStringConverters.ParseVerticalAlignment(verticalAlignment));
        }

        if (!isEmptyElement)
        {
            ReadBlocks(cancellationToken);
        }

        _builder.EndTableCell();
    }

    /// <summary>
    /// Only integers above 1 are kept. Null, non-numeric text, 0, negative numbers and 1 all give
    /// 1. For example, "3" gives 3 and "-2" gives 1.
    /// </summary>
    private static int ParseSpan(string value)
    {
        if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) && result > 1)
        {
            return result;
        }

        return 1;
    }
}
