/*
 * Serializes a DocumentSnapshot into XAML-style XML: a FlowDocument root with document formatting
 * attributes, then page band definitions, the body blocks and the footnotes. Writing is a
 * recursive descent in which WriteNode dispatches block kinds and WriteInline dispatches inline
 * kinds. Each writer emits only the formatting values that are actually set, and omits values
 * already implied by the element it writes. The _snapshot field is shared state: page bands and
 * footnotes carry their own snapshots, so it is pointed at that nested snapshot while their
 * content is written and restored afterwards. Cancellation is checked before each child node, and
 * OperationCanceledException leaves the XmlWriter partly written.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

internal sealed class DocumentXmlWriter
{
    /// <summary>
    /// The caller's XmlWriter. This class flushes it but never closes or disposes it.
    /// </summary>
    private readonly XmlWriter _writer;
    /// <summary>
    /// The snapshot currently being written. It is not readonly because page band and footnote
    /// writing temporarily swap in the content snapshot, so that Root and GetText resolve against
    /// that content.
    /// </summary>
    private DocumentSnapshot _snapshot;

    /// <summary>
    /// Either argument being null throws ArgumentNullException at construction rather than later
    /// during writing.
    /// </summary>
    internal DocumentXmlWriter(XmlWriter xmlWriter, DocumentSnapshot snapshot)
    {
        _writer = xmlWriter ?? throw new ArgumentNullException(nameof(xmlWriter));
        _snapshot = snapshot ?? throw new ArgumentNullException(nameof(snapshot));
    }

    /// <summary>
    /// Call this once per writer. It wraps the root element in document start and end, then flushes
    /// so the buffered XML reaches the underlying output before returning.
    /// </summary>
    internal void WriteDocument(CancellationToken cancellationToken = default)
    {
        _writer.WriteStartDocument();
        WriteFlowDocument(cancellationToken);
        _writer.WriteEndDocument();
        _writer.Flush();
    }

    private void WriteFlowDocument(CancellationToken cancellationToken)
    {
        // The root is declared in the Avalonia namespace. Later elements are written without a
        // namespace argument, so they pick up this default namespace instead of redeclaring it.
        _writer.WriteStartElement("FlowDocument", "https://github.com/avaloniaui");

        var format = _snapshot.DocumentFormatting;
        if (format.PagePadding.HasValue)
            _writer.WriteAttributeString("PagePadding", FlowDocumentStringConverters.ThicknessToString(format.PagePadding.Value));
        // A page width or height is written only when it is both marked fixed and has a value. A
        // value that is present but not fixed is dropped.
        if (format.IsPageWidthFixed && format.PageWidth.HasValue)
            _writer.WriteAttributeString("PageWidth", FlowDocumentStringConverters.DoubleToString(format.PageWidth.Value));
        if (format.IsPageHeightFixed && format.PageHeight.HasValue)
            _writer.WriteAttributeString("PageHeight", FlowDocumentStringConverters.DoubleToString(format.PageHeight.Value));
        // The footnote format is omitted when it equals the enum's default value.
        if (format.FootnoteNumberFormat != default(FootnoteNumberFormat))
            _writer.WriteAttributeString("FootnoteNumberFormat", format.FootnoteNumberFormat.ToString());

        // The output order is band definitions, then body blocks, then footnotes. Sections in the
        // body name bands by the same names emitted here.
        WritePageBands(cancellationToken);
        WriteChildren(_snapshot.Root, cancellationToken);
        WriteFootnotes(cancellationToken);

        _writer.WriteEndElement();
    }

    /// <summary>
    /// Returns the band's explicit name, or a generated 1-based name when it has none. For example,
    /// an unnamed band at index 0 becomes "band1". The definitions and the section references both
    /// go through this method, so the two always agree. It reads the current _snapshot, which is
    /// why WritePageBands calls it before swapping.
    /// </summary>
    private string GetBandName(int index)
    {
        var explicitName = _snapshot.PageBands[index].Name;
        return explicitName ?? ("band" + (index + 1).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Maps each position in PageBandNames to a role and rule. Even positions are headers and odd
    /// positions are footers, and positions 2 and up use the FirstPage rule. For example, i = 3
    /// gives a first-page footer. The PageBandNames order must follow this mapping. A reference
    /// whose id is not found in the snapshot's bands is silently skipped.
    /// </summary>
    private void WriteBandReferenceAttributes(PageBandReferences references)
    {
        for (var i = 0; i < FlowDocumentStringConverters.PageBandNames.Length; i++)
        {
            var role = (i % 2) == 0 ? PageBandRole.Header : PageBandRole.Footer;
            var rule = i >= 2 ? PageBandRule.FirstPage : PageBandRule.Default;
            if (references[role, rule] is { } id)
            {
                var index = _snapshot.IndexOfPageBand(id);
                if (index >= 0)
                    _writer.WriteAttributeString(FlowDocumentStringConverters.PageBandNames[i], GetBandName(index));
            }
        }
    }

    /// <summary>
    /// Writes nothing at all when there are no bands. Otherwise it writes one property element
    /// holding one PageBand per band, in list order. The Rule attribute is omitted when it equals
    /// the default rule.
    /// </summary>
    private void WritePageBands(CancellationToken cancellationToken)
    {
        var bands = _snapshot.PageBands;
        if (bands.Count == 0)
            return;

        _writer.WriteStartElement("FlowDocument.PageBands");
        for (var i = 0; i < bands.Count; i++)
        {
            _writer.WriteStartElement("PageBand");
            _writer.WriteAttributeString("Name", GetBandName(i));
            _writer.WriteAttributeString("Role", bands[i].Role.ToString());
            if (bands[i].Rule != default(PageBandRule))
                _writer.WriteAttributeString("Rule", bands[i].Rule.ToString());

            // Band content lives in its own snapshot, whose Root and text must be read through
            // _snapshot. The outer snapshot is restored so the next band's name and the body are
            // read from the document again.
            var previous = _snapshot;
            _snapshot = bands[i].Content;
            WriteChildren(_snapshot.Root, cancellationToken);
            _snapshot = previous;

            _writer.WriteEndElement();
        }
        _writer.WriteEndElement();
    }

    /// <summary>
    /// Handles block-level children. The token is checked before each child, so cancellation takes
    /// effect between nodes rather than mid-element.
    /// </summary>
    private void WriteChildren(SnapshotNode parent, CancellationToken cancellationToken)
    {
        foreach (var child in parent.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            WriteNode(child, cancellationToken);
        }
    }

    /// <summary>
    /// Mirrors WritePageBands for footnotes. NoteId is written with invariant culture, and Label
    /// only when it is non-null and non-empty. Cancellation is checked per footnote as well as per
    /// child inside it.
    /// </summary>
    private void WriteFootnotes(CancellationToken cancellationToken)
    {
        var footnotes = _snapshot.Footnotes;
        if (footnotes.Count == 0)
            return;

        _writer.WriteStartElement("FlowDocument.Footnotes");
        for (var i = 0; i < footnotes.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _writer.WriteStartElement("Footnote");
            _writer.WriteAttributeString("NoteId",
                footnotes[i].NoteId.ToString(CultureInfo.InvariantCulture));
            var label = footnotes[i].Label;
            if (label is { Length: > 0 })
                _writer.WriteAttributeString("Label", label);

            // Each footnote's content is its own snapshot; the outer one is restored before the
            // next footnote.
            var previous = _snapshot;
            _snapshot = footnotes[i].Content;
            WriteChildren(_snapshot.Root, cancellationToken);
            _snapshot = previous;

            _writer.WriteEndElement();
        }
        _writer.WriteEndElement();
    }

    /// <summary>
    /// Each case matches one Kind value by equality. Any unlisted kind writes no element of its
    /// own, and its children are written in place at this level, which flattens wrapper nodes into
    /// their parent.
    /// </summary>
    private void WriteNode(SnapshotNode node, CancellationToken cancellationToken)
    {
        switch (node.Kind)
        {
            case TextDocumentNodeKind kParagraph when kParagraph == TextDocumentNodeKind.Paragraph:
                WriteParagraph(node, cancellationToken);
                break;
            case TextDocumentNodeKind kSection when kSection == TextDocumentNodeKind.Section:
                WriteSection(node, cancellationToken);
                break;
            case TextDocumentNodeKind kList when kList == TextDocumentNodeKind.List:
                WriteList(node, cancellationToken);
                break;
            case TextDocumentNodeKind kTable when kTable == TextDocumentNodeKind.Table:
                WriteTable(node, cancellationToken);
                break;
            // Written as an empty element; nothing hosted in the container is serialized.
            case TextDocumentNodeKind kBlockUIContainer when kBlockUIContainer == TextDocumentNodeKind.BlockUIContainer:
                _writer.WriteStartElement("BlockUIContainer");
                _writer.WriteEndElement();
                break;
            default:
                WriteChildren(node, cancellationToken);
                break;
        }
    }

    /// <summary>
    /// Children go through WriteInlines, not WriteChildren, so everything under a paragraph is
    /// dispatched as inline content. XmlWriter only accepts attributes before any child content,
    /// which is why every writer emits its attributes first.
    /// </summary>
    private void WriteParagraph(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("Paragraph");
        WriteBlockAttributes(node);
        WriteInlines(node, cancellationToken);
        _writer.WriteEndElement();
    }

    private void WriteSection(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("Section");
        WriteBlockAttributes(node);
        // Page setup attributes are written only when the setup is not empty, and then each
        // dimension only when it has a value.
        if (node is SectionSnapshotNode { PageSetup: { IsEmpty: false } pageSetup })
        {
            if (pageSetup.PageWidth.HasValue)
                _writer.WriteAttributeString("PageWidth", FlowDocumentStringConverters.DoubleToString(pageSetup.PageWidth.Value));
            if (pageSetup.PageHeight.HasValue)
                _writer.WriteAttributeString("PageHeight", FlowDocumentStringConverters.DoubleToString(pageSetup.PageHeight.Value));
            if (pageSetup.PagePadding.HasValue)
                _writer.WriteAttributeString("PagePadding", FlowDocumentStringConverters.ThicknessToString(pageSetup.PagePadding.Value));
        }
        // The var pattern matches any SectionSnapshotNode, so every section's band references are
        // checked, even when none are set.
        if (node is SectionSnapshotNode { PageBandReferences: var refs })
            WriteBandReferenceAttributes(refs);
        WriteChildren(node, cancellationToken);
        _writer.WriteEndElement();
    }

    private void WriteInlines(SnapshotNode parent, CancellationToken cancellationToken)
    {
        foreach (var child in parent.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            WriteInline(child, cancellationToken);
        }
    }

    /// <summary>
    /// Formatting kinds map to Rich* elements through WriteStyledInline. Page number fields and
    /// footnote references are recognised by node type in the default branch rather than by Kind.
    /// Any other node is flattened into its inline children.
    /// </summary>
    private void WriteInline(SnapshotNode node, CancellationToken cancellationToken)
    {
        switch (node.Kind)
        {
            case TextDocumentNodeKind kRun when kRun == TextDocumentNodeKind.Run:
                WriteRun(node);
                break;
            case TextDocumentNodeKind kBold when kBold == TextDocumentNodeKind.Bold:
                WriteStyledInline("RichBold", node, cancellationToken);
                break;
            case TextDocumentNodeKind kItalic when kItalic == TextDocumentNodeKind.Italic:
                WriteStyledInline("RichItalic", node, cancellationToken);
                break;
            case TextDocumentNodeKind kUnderline when kUnderline == TextDocumentNodeKind.Underline:
                WriteStyledInline("RichUnderline", node, cancellationToken);
                break;
            case TextDocumentNodeKind kSuperscript when kSuperscript == TextDocumentNodeKind.Superscript:
                WriteStyledInline("RichSuperscript", node, cancellationToken);
                break;
            case TextDocumentNodeKind kSubscript when kSubscript == TextDocumentNodeKind.Subscript:
                WriteStyledInline("RichSubscript", node, cancellationToken);
                break;
            case TextDocumentNodeKind kSpan when kSpan == TextDocumentNodeKind.Span:
                WriteSpan(node, cancellationToken);
                break;
            case TextDocumentNodeKind kHyperlink when kHyperlink == TextDocumentNodeKind.Hyperlink:
                WriteHyperlink(node, cancellationToken);
                break;
            case TextDocumentNodeKind kLineBreak when kLineBreak == TextDocumentNodeKind.LineBreak:
                _writer.WriteStartElement("RichLineBreak");
                _writer.WriteEndElement();
                break;
            case TextDocumentNodeKind kInlineUIContainer when kInlineUIContainer == TextDocumentNodeKind.InlineUIContainer:
                _writer.WriteStartElement("RichInlineUIContainer");
                _writer.WriteEndElement();
                break;
            case TextDocumentNodeKind kImage when kImage == TextDocumentNodeKind.Image:
                WriteImage(node);
                break;
            default:
                if (node is PageNumberFieldSnapshotNode field)
                {
                    _writer.WriteStartElement("RichPageNumberField");
                    // Kind is omitted when it is the default field kind.
                    if (field.FieldKind != default(PageNumberFieldKind))
                        _writer.WriteAttributeString("Kind", field.FieldKind.ToString());
                    _writer.WriteEndElement();
                }
                else if (node is FootnoteReferenceSnapshotNode reference)
                {
                    _writer.WriteStartElement("RichFootnoteReference");
                    // NoteId is written in invariant culture, matching the Footnote elements, so
                    // each reference lines up with its footnote.
                    _writer.WriteAttributeString("NoteId",
                        reference.NoteId.ToString(CultureInfo.InvariantCulture));
                    _writer.WriteEndElement();
                }
                else
                {
                    // Unknown inline containers contribute only their children, with no element or
                    // attributes of their own.
                    WriteInlines(node, cancellationToken);
                }
                break;
        }
    }

    /// <summary>
    /// Non-image nodes and zero-length image nodes produce no element at all. NaN width or height
    /// means unset and is not written. All attributes are emitted before the Base64 payload,
    /// because the payload becomes element content.
    /// </summary>
    private void WriteImage(SnapshotNode node)
    {
        if (node is not ImageSnapshotNode { } image || node.Length == 0)
            return;

        _writer.WriteStartElement("RichImage");
        _writer.WriteAttributeString("MimeType", image.ImageMimeType);
        if (!double.IsNaN(image.Width))
            _writer.WriteAttributeString("Width", FlowDocumentStringConverters.DoubleToString(image.Width));
        if (!double.IsNaN(image.Height))
            _writer.WriteAttributeString("Height", FlowDocumentStringConverters.DoubleToString(image.Height));
        if (!string.IsNullOrEmpty(image.AltText))
            _writer.WriteAttributeString("AltText", image.AltText);
        if (!string.IsNullOrEmpty(image.SourceUri))
            _writer.WriteAttributeString("SourceUri", image.SourceUri);
        WriteInlineAttributes(node);

        var data = image.ImageData;
        if (!data.IsEmpty)
        {
            // When the memory is backed by a managed array, its segment is written directly using
            // the offset and count of the slice, which avoids a copy. Otherwise ToArray makes a
            // copy first.
            if (System.Runtime.InteropServices.MemoryMarshal.TryGetArray(data, out var segment)
                && segment.Array is not null)
            {
                _writer.WriteBase64(segment.Array, segment.Offset, segment.Count);
            }
            else
            {
                var bytes = data.ToArray();
                _writer.WriteBase64(bytes, 0, bytes.Length);
            }
        }
        _writer.WriteEndElement();
    }

    /// <summary>
    /// Text comes from the current _snapshot, which is why band and footnote content must be
    /// swapped in before being written. An empty run writes nothing, and the text goes into an
    /// attribute rather than element content.
    /// </summary>
    private void WriteRun(SnapshotNode node)
    {
        var text = _snapshot.GetText(node);
        if (text.Length == 0)
            return;

        _writer.WriteStartElement("RichRun");
        WriteInlineAttributes(node);
        _writer.WriteAttributeString("Text", text);
        _writer.WriteEndElement();
    }

    /// <summary>
    /// A plain span carries its own formatting attributes and nests its inline children.
    /// </summary>
    private void WriteSpan(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("RichSpan");
        WriteInlineAttributes(node);
        WriteInlines(node, cancellationToken);
        _writer.WriteEndElement();
    }

    /// <summary>
    /// The caller picks the element name. WriteInlineAttributes and WriteTextElementAttributes then
    /// skip the formatting that this element name already implies.
    /// </summary>
    private void WriteStyledInline(string elementName, SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement(elementName);
        WriteInlineAttributes(node);
        WriteInlines(node, cancellationToken);
        _writer.WriteEndElement();
    }

    private void WriteHyperlink(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("RichHyperlink");
        // NavigateUri is written only for a HyperlinkSnapshotNode whose URI is non-null and
        // non-empty.
        if (node is HyperlinkSnapshotNode { HyperlinkUri: { Length: > 0 } uri })
            _writer.WriteAttributeString("NavigateUri", uri);
        WriteInlineAttributes(node);
        WriteInlines(node, cancellationToken);
        _writer.WriteEndElement();
    }

    /// <summary>
    /// A node that is not a BlockSnapshotNode gets no attributes at all, not even the shared text
    /// attributes. A null value means unset.
    /// </summary>
    private void WriteBlockAttributes(SnapshotNode node)
    {
        if (node is not BlockSnapshotNode block)
            return;

        WriteTextElementAttributes(node);
        var format = block.BlockFormatting;
        if (format.TextAlignment.HasValue)
            _writer.WriteAttributeString("TextAlignment", FlowDocumentStringConverters.TextAlignmentToString(format.TextAlignment.Value));
        // Boolean flags are written only in their non-default direction: break and keep flags when
        // true, and WidowControl only when false.
        if (format.PageBreakBefore == true)
            _writer.WriteAttributeString("BreakPageBefore", "True");
        if (format.KeepTogether == true)
            _writer.WriteAttributeString("KeepTogether", "True");
        if (format.KeepWithNext == true)
            _writer.WriteAttributeString("KeepWithNext", "True");
        if (format.WidowControl == false)
            _writer.WriteAttributeString("WidowControl", "False");
        if (format.LineHeight.HasValue)
            _writer.WriteAttributeString("LineHeight", FlowDocumentStringConverters.DoubleToString(format.LineHeight.Value));
        if (format.TextIndent.HasValue)
            _writer.WriteAttributeString("TextIndent", FlowDocumentStringConverters.DoubleToString(format.TextIndent.Value));
        if (format.Margin.HasValue)
            _writer.WriteAttributeString("Margin", FlowDocumentStringConverters.ThicknessToString(format.Margin.Value));
        if (format.Padding.HasValue)
            _writer.WriteAttributeString("Padding", FlowDocumentStringConverters.ThicknessToString(format.Padding.Value));
        if (format.BorderThickness.HasValue)
            _writer.WriteAttributeString("BorderThickness", FlowDocumentStringConverters.ThicknessToString(format.BorderThickness.Value));
        if (format.BorderBrushArgb.HasValue)
            _writer.WriteAttributeString("BorderBrush", FlowDocumentStringConverters.ColorToString(format.BorderBrushArgb.Value));
        if (format.FlowDirection.HasValue)
            _writer.WriteAttributeString("FlowDirection", FlowDocumentStringConverters.FlowDirectionToString(format.FlowDirection.Value));
        // Tab stops are written only when the array is non-null and non-empty.
        if (format.TabStopPositions is { Length: > 0 })
            _writer.WriteAttributeString("TabStopPositions", FlowDocumentStringConverters.DoublesToString(format.TabStopPositions.AsSpan()));
    }

    /// <summary>
    /// A node that is not an InlineSnapshotNode gets no attributes. Values implied by the element
    /// are suppressed only on an exact match. For example, an Underline node whose decorations are
    /// exactly Underline omits TextDecorations, but Underline plus another flag writes the full
    /// value.
    /// </summary>
    private void WriteInlineAttributes(SnapshotNode node)
    {
        if (node is not InlineSnapshotNode inline)
            return;

        WriteTextElementAttributes(node);
        var format = inline.InlineFormatting;
        bool isUnderline = node.Kind == TextDocumentNodeKind.Underline;
        bool isSuperscript = node.Kind == TextDocumentNodeKind.Superscript;
        bool isSubscript = node.Kind == TextDocumentNodeKind.Subscript;

        if (format.TextDecorations.HasValue && !(isUnderline && format.TextDecorations.Value == Avalonia.Controls.Documents.TextModel.Formatting.TextDecorationFlags.Underline))
            _writer.WriteAttributeString("TextDecorations", FlowDocumentStringConverters.TextDecorationsToString(format.TextDecorations.Value));
        if (format.UnderlineStyle.HasValue)
            _writer.WriteAttributeString("UnderlineStyle", FlowDocumentStringConverters.UnderlineStyleToString(format.UnderlineStyle.Value));
        // A Superscript or Subscript element omits a BaselineAlignment equal to its own alignment.
        // Any other alignment is still written.
        if (format.BaselineAlignment.HasValue
            && !(isSuperscript && format.BaselineAlignment.Value == Avalonia.Media.BaselineAlignment.Superscript)
            && !(isSubscript && format.BaselineAlignment.Value == Avalonia.Media.BaselineAlignment.Subscript))
            _writer.WriteAttributeString("BaselineAlignment", FlowDocumentStringConverters.BaselineAlignmentToString(format.BaselineAlignment.Value));
    }

    /// <summary>
    /// Shared by blocks, inlines and table rows. A Bold element with FontWeight Bold omits the
    /// weight, but a Bold element with a different weight writes it. The same rule applies to
    /// Italic and FontStyle. FontFamily is written as stored, without conversion.
    /// </summary>
    private void WriteTextElementAttributes(SnapshotNode node)
    {
        var format = node.TextElementFormatting;
        bool isBold = node.Kind == TextDocumentNodeKind.Bold;
        bool isItalic = node.Kind == TextDocumentNodeKind.Italic;

        if (format.FontWeight.HasValue && !(isBold && format.FontWeight.Value == Avalonia.Media.FontWeight.Bold))
            _writer.WriteAttributeString("FontWeight", FlowDocumentStringConverters.FontWeightToString(format.FontWeight.Value));
        if (format.FontStyle.HasValue && !(isItalic && format.FontStyle.Value == Avalonia.Media.FontStyle.Italic))
            _writer.WriteAttributeString("FontStyle", FlowDocumentStringConverters.FontStyleToString(format.FontStyle.Value));
        if (format.FontStretch.HasValue)
            _writer.WriteAttributeString("FontStretch", FlowDocumentStringConverters.FontStretchToString(format.FontStretch.Value));
        if (format.FontSize.HasValue)
            _writer.WriteAttributeString("FontSize", FlowDocumentStringConverters.DoubleToString(format.FontSize.Value));
        if (format.FontFamily is not null)
            _writer.WriteAttributeString("FontFamily", format.FontFamily);
        if (format.ForegroundArgb.HasValue)
            _writer.WriteAttributeString("Foreground", FlowDocumentStringConverters.ColorToString(format.ForegroundArgb.Value));
        if (format.BackgroundArgb.HasValue)
            _writer.WriteAttributeString("Background", FlowDocumentStringConverters.ColorToString(format.BackgroundArgb.Value));
        if (format.LetterSpacing.HasValue)
            _writer.WriteAttributeString("LetterSpacing", FlowDocumentStringConverters.DoubleToString(format.LetterSpacing.Value));
    }

    /// <summary>
    /// StartIndex is omitted when it equals 1, so 1 is the value assumed when none is written. Only
    /// ListItem children are written; any other child kind under a list is dropped.
    /// </summary>
    private void WriteList(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("List");
        WriteBlockAttributes(node);

        if (node is ListSnapshotNode { ListFormatting: var format })
        {
            if (format.MarkerStyle.HasValue)
                _writer.WriteAttributeString("MarkerStyle", FlowDocumentStringConverters.TextMarkerStyleToString(format.MarkerStyle.Value));
            if (format.StartIndex is { } si && si != 1)
                _writer.WriteAttributeString("StartIndex", si.ToString());
        }

        foreach (var child in node.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (child.Kind == TextDocumentNodeKind.ListItem)
                WriteListItem(child, cancellationToken);
        }

        _writer.WriteEndElement();
    }

    /// <summary>
    /// A list item takes block attributes and block-level children, so it can hold paragraphs,
    /// nested lists or tables.
    /// </summary>
    private void WriteListItem(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("ListItem");
        WriteBlockAttributes(node);
        WriteChildren(node, cancellationToken);
        _writer.WriteEndElement();
    }

    /// <summary>
    /// The border width is written only when positive, and the columns property element only when
    /// the array is non-null and non-empty. Both precede the rows. All rows go into a single
    /// TableRowGroup element, so row groups in the snapshot are merged into it. Other child kinds
    /// are ignored.
    /// </summary>
    private void WriteTable(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("Table");
        WriteBlockAttributes(node);

        if (node is TableSnapshotNode { TableFormatting: var tf })
        {
            if (tf.InsideBorderWidth > 0)
                _writer.WriteAttributeString("InsideBorderWidth", FlowDocumentStringConverters.DoubleToString(tf.InsideBorderWidth));
            if (tf.InsideBorderArgb.HasValue)
                _writer.WriteAttributeString("InsideBorderBrush", FlowDocumentStringConverters.ColorToString(tf.InsideBorderArgb.Value));
            if (tf.Columns is { Length: > 0 } cols)
            {
                _writer.WriteStartElement("Table.Columns");
                foreach (var col in cols)
                {
                    _writer.WriteStartElement("TableColumn");
                    _writer.WriteAttributeString("Width", FormatColumnWidth(col));
                    _writer.WriteEndElement();
                }
                _writer.WriteEndElement();
            }
        }

        _writer.WriteStartElement("TableRowGroup");
        foreach (var child in node.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (child.Kind == TextDocumentNodeKind.TableRow)
                WriteTableRow(child, cancellationToken);
            else if (child.Kind == TextDocumentNodeKind.TableRowGroup)
                WriteTableRowGroup(child, cancellationToken);
        }
        _writer.WriteEndElement();

        _writer.WriteEndElement();
    }

    /// <summary>
    /// Writes no element of its own, only the group's TableRow children. The group's own formatting
    /// is therefore not written.
    /// </summary>
    private void WriteTableRowGroup(SnapshotNode node, CancellationToken cancellationToken)
    {
        foreach (var child in node.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (child.Kind == TextDocumentNodeKind.TableRow)
                WriteTableRow(child, cancellationToken);
        }
    }

    /// <summary>
    /// A row gets only the shared text attributes, not the full block set, plus MinHeight when the
    /// node is a BlockSnapshotNode with a value. Non-cell children are skipped.
    /// </summary>
    private void WriteTableRow(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("TableRow");
        WriteTextElementAttributes(node);
        if (node is BlockSnapshotNode { BlockFormatting.MinHeight: { } minHeight })
            _writer.WriteAttributeString("MinHeight", FlowDocumentStringConverters.DoubleToString(minHeight));

        foreach (var child in node.Children)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (child.Kind == TextDocumentNodeKind.TableCell)
                WriteTableCell(child, cancellationToken);
        }
        _writer.WriteEndElement();
    }

    /// <summary>
    /// ColumnSpan and RowSpan are written only when greater than 1, in invariant culture. A span of
    /// 1 or an unset span is left implicit.
    /// </summary>
    private void WriteTableCell(SnapshotNode node, CancellationToken cancellationToken)
    {
        _writer.WriteStartElement("TableCell");
        WriteBlockAttributes(node);

        if (node is BlockSnapshotNode { BlockFormatting: var cf })
        {
            if (cf.ColumnSpan is { } cs && cs > 1)
                _writer.WriteAttributeString("ColumnSpan", cs.ToString(CultureInfo.InvariantCulture));
            if (cf.RowSpan is { } rs && rs > 1)
                _writer.WriteAttributeString("RowSpan", rs.ToString(CultureInfo.InvariantCulture));
            if (cf.VerticalAlignment.HasValue)
                _writer.WriteAttributeString("VerticalAlignment", FlowDocumentStringConverters.VerticalAlignmentToString(cf.VerticalAlignment.Value));
        }

        WriteChildren(node, cancellationToken);
        _writer.WriteEndElement();
    }

    /// <summary>
    /// Auto becomes "Auto", and a star width gets "*" appended to its converted number. Any other
    /// unit type writes the bare converted number.
    /// </summary>
    private static string FormatColumnWidth(Avalonia.Controls.Documents.TextModel.Formatting.TableColumnWidth col)
        => col.UnitType switch
        {
            Avalonia.Controls.GridUnitType.Auto => "Auto",
            Avalonia.Controls.GridUnitType.Star => FlowDocumentStringConverters.DoubleToString(col.Value) + "*",
            _ => FlowDocumentStringConverters.DoubleToString(col.Value)
        };
}
