/*
 * Turns the document snapshot's page setup and block tree into RTF. WriteDocumentFormatting writes
 * the document-wide page controls. WriteDocumentContent then walks the root in one of three ways:
 * canonical section marker groups, \sect-separated sections, or one flat stream. It hands each
 * paragraph, list or table to its own writer. Paragraph formatting comes from stored BlockMetadata
 * when present, otherwise from the semantic BlockFormatting. A RunState and an
 * isFirstInlineInParagraph flag are passed by ref through every writer, so \par appears only
 * between paragraphs and character control words appear only when they change.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Rtf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

internal sealed partial class RtfWriter
{
    /// <summary>
    /// Writes page size, facing pages, footnote numbering and page margins; size is written only
    /// when it is marked fixed.
    /// </summary>
    private void WriteDocumentFormatting(DocumentSnapshot documentSnapshot)
    {
        // ConvertDipsToTwips truncates toward zero, so a fixed 816 DIP width is written as
        // \paperw12240.
        DocumentFormatting formattingValue = documentSnapshot.DocumentFormatting;
        // A width that is set but not marked fixed writes no \paperw, so the reader keeps its own
        // paper width.
        if (formattingValue.PageWidth.HasValue &&
            formattingValue.IsPageWidthFixed)
        {
            _writer.Write("\\paperw");
            WriteNum(ConvertDipsToTwips(formattingValue.PageWidth.Value));
        }

        if (formattingValue.PageHeight.HasValue &&
            formattingValue.IsPageHeightFixed)
        {
            _writer.Write("\\paperh");
            WriteNum(ConvertDipsToTwips(formattingValue.PageHeight.Value));
        }

        // \facingp is required for left and right headers and footers to take effect.
        if (HasPageBandRule(_documentSnapshot, PageBandRule.EvenPages))
        {
            _writer.Write("\\facingp");
        }

        // Formats without a case here, the default among them, write no control word and leave
        // footnote numbering to the reader.
        switch (formattingValue.FootnoteNumberFormat)
        {
            case FootnoteNumberFormat.LowerAlphabetical:
                _writer.Write("\\ftnnalc");
                break;
            case FootnoteNumberFormat.UpperAlphabetical:
                _writer.Write("\\ftnnauc");
                break;
            case FootnoteNumberFormat.LowerRomanStyle:
                _writer.Write("\\ftnnrlc");
                break;
            case FootnoteNumberFormat.UpperRomanStyle:
                _writer.Write("\\ftnnruc");
                break;
            case FootnoteNumberFormat.ChineseStyle:
                _writer.Write("\\ftnnchi");
                break;
        }

        // Returning early is harmless because the margins are the last thing this method writes.
        if (!formattingValue.PagePadding.HasValue)
        {
            return;
        }

        Thickness padding = formattingValue.PagePadding.Value;

        // All four margins are written once padding exists, including sides that are zero.
        _writer.Write("\\margl");
        WriteNum(ConvertDipsToTwips(padding.Left));
        _writer.Write("\\margr");
        WriteNum(ConvertDipsToTwips(padding.Right));
        _writer.Write("\\margt");
        WriteNum(ConvertDipsToTwips(padding.Top));
        _writer.Write("\\margb");
        WriteNum(ConvertDipsToTwips(padding.Bottom));
    }

    /// <summary>
    /// Writes the body. With top-level sections, canonical output wraps each section in marker
    /// groups, other output separates sections with \sect, and roots mixing sections with other
    /// blocks write section content without breaks.
    /// </summary>
    private void WriteDocumentContent(DocumentSnapshot documentSnapshot)
    {
        // A default RunState has hasFontIndex false, so the first run that names a font always
        // writes \f. With isFirstInlineInParagraph true, the first paragraph gets no leading \par.
        var prevFmt = default(RunState);
        bool isFirstInlineInParagraph = true;

        // With no section among the root's direct children, the whole root is flattened and
        // written in the single pass at the end.
        if (HasTopLevelSections(documentSnapshot.Root))
        {
            // When the root mixes sections with other blocks, no \sect is written at all.
            bool rootHasRemainder = HasTopLevelRemainder(documentSnapshot.Root);
            // Scanned once for the whole document: a single declared section makes the
            // non-canonical path write \sectd for every section, not just that one.
            bool hasSectionDeclaration = false;
            foreach (SnapshotNode child in documentSnapshot.Root.Children)
            {
                if (child.Kind == TextDocumentNodeKind.Section && IsCanonicalSectionDeclaration(child))
                {
                    hasSectionDeclaration = true;
                    break;
                }
            }

            // Decided once over the flattened root, so a root whose last section ends with a table
            // gives false and no closing \par is written.
            bool endsWithParagraph = EndsWithParagraph(documentSnapshot.Root);
            bool wroteTrailingParagraph = false;
            // Lets the canonical path find the section that must hold the closing \par. When the
            // last root child is not a section, that check never matches and the \par is written
            // after the loop.
            SnapshotNode? lastChild = documentSnapshot.Root.Children.Count > 0
                ? documentSnapshot.Root.Children[documentSnapshot.Root.Children.Count - 1]
                : null;
            foreach (SnapshotNode child in documentSnapshot.Root.Children)
            {
                // Checked once per root child, so cancellation is noticed between sections as well
                // as inside them.
                ThrowIfCancellationRequested();

                if (child.Kind == TextDocumentNodeKind.Section)
                {
                    // A section that is not a BlockSnapshotNode gives null here;
                    // WriteSectionProperties then writes only its background and page setup keys.
                    BlockFormatting? blockFormatting = (child as BlockSnapshotNode)?.BlockFormatting;
                    TextElementFormatting textFormatting = child.TextElementFormatting;
                    if (_options.IsCanonical)
                    {
                        // Canonical order per section: the begin group with properties, the
                        // section's own header and footer groups, its content, then the end
                        // marker. No \sect is written.
                        WriteSectionProperties(blockFormatting, textFormatting, child);
                        // Split mode writes only the bands this section references, not the
                        // difference from earlier sections.
                        WriteSectionPageBands(documentSnapshot, child, splitMode: true);
                        WriteChildNodes(
                            documentSnapshot,
                            child,
                            ref prevFmt,
                            ref isFirstInlineInParagraph);

                        // The closing \par must come before the section end marker, or the last
                        // paragraph would fall outside the section.
                        if (endsWithParagraph && ReferenceEquals(child, lastChild))
                        {
                            _writer.Write("\\par ");
                            wroteTrailingParagraph = true;
                        }

                        WriteSectionEnd();
                    }
                    else if (!rootHasRemainder)
                    {
                        // \sect is written before every section, including the first, in this
                        // mode.
                        _writer.Write("\\sect ");

                        // \sectd section properties are written only when at least one section
                        // declares its own page setup.
                        if (hasSectionDeclaration)
                        {
                            // Every section writes its own \sectd block once any section is
                            // declared, so a section without declarations resets to defaults
                            // rather than inheriting the previous one.
                            WriteSectionStart(child);
                        }

                        // Non-split mode compares against _emittedPageBands, so only header or
                        // footer slots that changed since the previous section are written.
                        WriteSectionPageBands(documentSnapshot, child, splitMode: false);
                        // The section's BlockFormatting is passed as the fallback, so paragraphs
                        // on the semantic path pick up the section's left border, margin and
                        // padding.
                        WriteChildNodes(
                            documentSnapshot,
                            child,
                            ref prevFmt,
                            ref isFirstInlineInParagraph,
                            blockFormatting);
                    }
                    else
                    {
                        // In a mixed root, section content is inlined with no \sect and no page
                        // bands; only the fallback block formatting still carries the section's
                        // look.
                        WriteChildNodes(
                            documentSnapshot,
                            child,
                            ref prevFmt,
                            ref isFirstInlineInParagraph,
                            blockFormatting);
                    }

                    // Sections are fully handled above; skipping WriteTopLevelNode keeps their
                    // children from being written twice.
                    continue;
                }

                // Non-section root children are written directly. In canonical mode they fall
                // outside any section marker group.
                WriteTopLevelNode(
                    documentSnapshot,
                    child,
                    ref prevFmt,
                    ref isFirstInlineInParagraph);
            }

            // The closing \par for a final paragraph, unless the canonical path already wrote it.
            if (endsWithParagraph && !wroteTrailingParagraph)
            {
                _writer.Write("\\par ");
            }

            return;
        }

        // No top-level sections: every block is written in document order with one shared run
        // state.
        WriteChildNodes(
            documentSnapshot,
            documentSnapshot.Root,
            ref prevFmt,
            ref isFirstInlineInParagraph);
        // Paragraph writers put \par only before the next paragraph, so a final paragraph needs
        // this one closing \par.
        if (EndsWithParagraph(documentSnapshot.Root))
        {
            _writer.Write("\\par ");
        }
    }

    /// <summary>
    /// Looks through non-block containers to the last paragraph, list or table; only a final
    /// paragraph needs a closing \par.
    /// </summary>
    private static bool EndsWithParagraph(SnapshotNode node)
    {
        // An empty node leaves last null, which compares unequal to Paragraph and gives false.
        SnapshotNode? last = null;
        foreach (SnapshotNode child in FlattenBlockChildren(node))
        {
            last = child;
        }

        return last?.Kind == TextDocumentNodeKind.Paragraph;
    }

    /// <summary>
    /// Passes the optional fallback formatting to every flattened block. Only paragraphs use it;
    /// lists and tables ignore it.
    /// </summary>
    private void WriteChildNodes(
        DocumentSnapshot documentSnapshot,
        SnapshotNode root,
        ref RunState prevFmt,
        ref bool isFirstInlineInParagraph,
        BlockFormatting? fallbackBlockFormatting = null)
    {
        foreach (SnapshotNode child in FlattenBlockChildren(root))
        {
            WriteTopLevelNode(
                documentSnapshot, child, ref prevFmt, ref isFirstInlineInParagraph, fallbackBlockFormatting);
        }
    }

    /// <summary>
    /// Dispatches one block: lists start at nesting level 0, tables go to the direct-table writer,
    /// paragraphs to the paragraph writer. Any other node is treated as a container.
    /// </summary>
    private void WriteTopLevelNode(
        DocumentSnapshot documentSnapshot,
        SnapshotNode node,
        ref RunState prevFmt,
        ref bool isFirstInlineInParagraph,
        BlockFormatting? fallbackFormatting = null)
    {
        ThrowIfCancellationRequested();

        // The list shares isFirstInlineInParagraph, so a list after a paragraph gets its leading
        // \par from the list item writer.
        if (node.Kind == TextDocumentNodeKind.List)
        {
            WriteList(documentSnapshot, node, 0, ref prevFmt, ref isFirstInlineInParagraph);
            return;
        }

        if (node.Kind == TextDocumentNodeKind.Table)
        {
            // The table writer sets isFirstInlineInParagraph back to true after its last \row, so
            // the next paragraph starts without a \par.
            WriteDirectTable(documentSnapshot, node, ref prevFmt, ref isFirstInlineInParagraph);
            return;
        }

        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            WriteTableOrBlockPararaph(documentSnapshot, node, ref prevFmt, ref isFirstInlineInParagraph, fallbackFormatting);
            return;
        }

        // Container nodes: paragraphs, lists and tables are written one by one
        foreach (SnapshotNode child in FlattenBlockChildren(node))
        {
            // Reached only when a non-block node is passed in directly, for example a non-section
            // child of a root that has sections.
            WriteTopLevelNode(
                documentSnapshot, child, ref prevFmt, ref isFirstInlineInParagraph, fallbackFormatting);
        }
    }

    /// <summary>
    /// Yields paragraphs, lists and tables in document order, stepping through other container
    /// nodes.
    /// </summary>
    private static IEnumerable<SnapshotNode> FlattenBlockChildren(SnapshotNode root)
    {
        // Lists and tables are yielded whole without looking inside. Every other kind, sections
        // included, is descended into; a node with no children yields nothing.
        foreach (SnapshotNode child in root.Children)
        {
            if (IsBlockLevelKind(child.Kind))
            {
                yield return child;
                continue;
            }

            foreach (SnapshotNode nested in FlattenBlockChildren(child))
            {
                yield return nested;
            }
        }
    }

    private static bool IsBlockLevelKind(TextDocumentNodeKind k) =>
        k == TextDocumentNodeKind.Paragraph || k == TextDocumentNodeKind.List || k == TextDocumentNodeKind.Table;

    /// <summary>
    /// Only direct children are checked, so sections nested deeper are simply flattened like any
    /// container.
    /// </summary>
    private static bool HasTopLevelSections(SnapshotNode root)
    {
        for (int i = 0; i < root.Children.Count; i++)
        {
            if (root.Children[i].Kind == TextDocumentNodeKind.Section)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True as soon as any direct child is not a section, for example one paragraph beside two
    /// sections.
    /// </summary>
    private static bool HasTopLevelRemainder(SnapshotNode root)
    {
        for (int i = 0; i < root.Children.Count; i++)
        {
            if (root.Children[i].Kind != TextDocumentNodeKind.Section)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Paragraphs are separated by a leading \par, so only paragraphs after the first start with
    /// one.
    /// </summary>
    private void WriteTableOrBlockPararaph(
        DocumentSnapshot documentSnapshot,
        SnapshotNode node,
        ref RunState prevFmt,
        ref bool isFirstInlineInParagraph,
        BlockFormatting? fallbackBlockFormatting = null)
    {
        ThrowIfCancellationRequested();

        // The flag is false for every paragraph after the first in the same group, and true again
        // after a table.
        if (!isFirstInlineInParagraph)
        {
            _writer.Write("\\par ");
        }
        isFirstInlineInParagraph = false;

        // A paragraph node that is not a BlockSnapshotNode writes no \pard\plain, so it keeps the
        // previous paragraph's properties and run state.
        if (node is BlockSnapshotNode blockSnapshot)
        {
            WriteBlockOpeningFormatting(node, blockSnapshot.BlockFormatting, fallbackBlockFormatting);
            // Matches the \pard\plain just written by resetting the tracked run state.
            prevFmt = new RunState { fontIndex = _defaultFontIndex };  // \pard reset
        }

        WriteBlockChildContent(documentSnapshot, node, ref prevFmt);

        // An empty paragraph still writes its character formatting, so the paragraph mark keeps
        // its font and size.
        if (node.Length == 0)
        {
            // InlineFormatting.Default turns decorations off, so only the paragraph's element
            // formatting (font, size, colours) is written for the mark.
            WriteInlineFormatting(node.TextElementFormatting, InlineFormatting.Default, ref prevFmt);
        }
    }

    private void WriteBlockOpeningFormatting(
        SnapshotNode node,
        BlockFormatting blockFormatting,
        BlockFormatting? fallbackFormatting = null)
    {
        _trace?.Log("WriteFormatting.Enter", "Paragraph", node.FormatMetadata, null, null);
        _writer.Write("\\pard\\plain"); // \pard = "paragraph default" — resets all paragraph properties

        // Приоритет: метаданные > семантическая модель
        if (node.FormatMetadata is BlockMetadata metadata)
        {
            _trace?.Log("UsingMetadata", "Paragraph", metadata, null, null);

            // On the metadata path the container fallback is not passed on, so section borders and
            // indents are not added to paragraphs that carry metadata.
            WriteBlockMetadataFormatting(metadata, blockFormatting, node);
            _trace?.Log("WriteFormatting.Exit.FromMetadata", "Paragraph", metadata, null, null);
            return;
        }

        _trace?.Log("UsingSemanticModel", "Paragraph", null, null, null);
        WriteSemanticBlockFormatting(blockFormatting, node, fallbackFormatting);
        _trace?.Log("WriteFormatting.Exit.FromSemanticModel", "Paragraph", null, null, null);
    }

    /// <summary>
    /// Writes paragraph formatting from stored metadata. Indents and spacing are already twips;
    /// pagination flags fall back to the formatting only when metadata leaves them null.
    /// </summary>
    private void WriteBlockMetadataFormatting(BlockMetadata metadata, BlockFormatting fmt, SnapshotNode node)
    {
        // Left alignment and an unset value write nothing, because \pard has already reset
        // alignment to left.
        if (fmt.TextAlignment.HasValue)
        {
            switch (fmt.TextAlignment.Value)
            {
                case TextAlignment.Center:
                    _writer.Write("\\qc");
                    break;
                case TextAlignment.Right:
                    _writer.Write("\\qr");
                    break;
                case TextAlignment.Justify:
                    _writer.Write("\\qj");
                    break;
            }
        }

        // Направление текста
        if (fmt.FlowDirection.HasValue && fmt.FlowDirection.Value == FlowDirection.RightToLeft)
        {
            _writer.Write("\\rtlpar");
        }

        // Stored alignment and leader values are control word names without the backslash. Each
        // stop writes its alignment, then its leader, then \tx with the position already in twips.
        if (metadata.TabStops is { Length: > 0 })
        {
            foreach (RtfTabStopMetadata tabStop in metadata.TabStops)
            {
                if (!string.IsNullOrEmpty(tabStop.Alignment) && tabStop.Alignment != "tql")
                {
                    _writer.Write('\\');
                    _writer.Write(tabStop.Alignment);
                }

                if (!string.IsNullOrEmpty(tabStop.Leader))
                {
                    _writer.Write('\\');
                    _writer.Write(tabStop.Leader);
                }

                _writer.Write("\\tx");
                WriteNum(tabStop.PositionTwips);
            }
        }

        // Границы (\brdrt \brdrl \brdrr \brdrb)
        if (metadata.BorderTop.HasValue)
        {
            WriteBorder("brdrt", metadata.BorderTop.Value);
        }

        if (metadata.BorderLeft.HasValue)
        {
            WriteBorder("brdrl", metadata.BorderLeft.Value);
        }

        if (metadata.BorderRight.HasValue)
        {
            WriteBorder("brdrr", metadata.BorderRight.Value);
        }

        if (metadata.BorderBottom.HasValue)
        {
            WriteBorder("brdrb", metadata.BorderBottom.Value);
        }

        // Заливка
        if (metadata.ShadingPattern is not null && metadata.ShadingPattern != 0)
        {
            // A null or zero shading pattern skips the whole block, including the background
            // fallback below.
            _trace?.Log("EmitControlWord.shading", null, null, null, $"\\shading{metadata.ShadingPattern.Value}");
            _writer.Write("\\shading");
            WriteNum(metadata.ShadingPattern.Value);
            if (metadata.ShadingForegroundColorIndex is not null)
            {
                _trace?.Log("EmitControlWord.cfpat", null, null, null, $"\\cfpat{metadata.ShadingForegroundColorIndex.Value}");
                _writer.Write("\\cfpat");
                WriteNum(metadata.ShadingForegroundColorIndex.Value);
            }

            if (metadata.ShadingBackgroundColorIndex is not null)
            {
                _trace?.Log("EmitControlWord.cbpat", null, null, null, $"\\cbpat{metadata.ShadingBackgroundColorIndex.Value}");
                _writer.Write("\\cbpat");
                WriteNum(metadata.ShadingBackgroundColorIndex.Value);
            }
            else
            {
                // Fallback to element background color if metadata doesn't have cbpat
                TextElementFormatting elemFmt = node.TextElementFormatting;
                // A zero ARGB value is treated as no background, so no colour-table entry is
                // referenced.
                if (elemFmt.BackgroundArgb is not null && elemFmt.BackgroundArgb.Value != 0)
                {
                    int btIdx = GetColorIndex(elemFmt.BackgroundArgb.Value);
                    _trace?.Log("EmitControlWord.cbpat.Fallback", null, null, null, $"\\cbpat{btIdx}");
                    _writer.Write("\\cbpat");
                    WriteNum(btIdx);
                }
            }
        }
        // Отступы и интервалы
        if (metadata.FirstLineIndentTwips is not null && metadata.FirstLineIndentTwips != 0)
        {
            _writer.Write("\\fi");
            WriteNum(metadata.FirstLineIndentTwips.Value);
        }

        if (metadata.LeftIndentTwips is not null && metadata.LeftIndentTwips != 0)
        {
            _writer.Write("\\li");
            WriteNum(metadata.LeftIndentTwips.Value);
        }

        if (metadata.RightIndentTwips is not null && metadata.RightIndentTwips != 0)
        {
            _writer.Write("\\ri");
            WriteNum(metadata.RightIndentTwips.Value);
        }

        if (metadata.SpaceBeforeTwips is not null && metadata.SpaceBeforeTwips != 0)
        {
            _writer.Write("\\sb");
            WriteNum(metadata.SpaceBeforeTwips.Value);
        }

        if (metadata.SpaceAfterTwips is not null && metadata.SpaceAfterTwips != 0)
        {
            _writer.Write("\\sa");
            WriteNum(metadata.SpaceAfterTwips.Value);
        }

        // The spacing rule is checked only when a nonzero \sl is written; other rule values leave
        // \sl as an exact-or-at-least value.
        if (metadata.LineSpacingTwips is not null && metadata.LineSpacingTwips != 0)
        {
            _writer.Write("\\sl");
            WriteNum(metadata.LineSpacingTwips.Value);
            if (metadata.LineSpacingRule is not null)
            {
                // Rule value 2 means the \sl value is a multiple of single line spacing.
                if (metadata.LineSpacingRule == 2)
                {
                    _writer.Write("\\slmult1");
                }
            }
        }

        // Style index 0 is skipped, since \pard already selects style 0.
        if (metadata.StyleIndex is not null && metadata.StyleIndex != 0)
        {
            _writer.Write("\\s");
            WriteNum(metadata.StyleIndex.Value);
        }

        // Three states: metadata true writes \keepn, metadata false suppresses it even when the
        // formatting says true, and null defers to the formatting.
        if (metadata.KeepWithNext == true || (!metadata.KeepWithNext.HasValue && fmt.KeepWithNext == true))
        {
            _writer.Write("\\keepn");
        }

        if (metadata.KeepTogether == true || (!metadata.KeepTogether.HasValue && fmt.KeepTogether == true))
        {
            _writer.Write("\\keep");
        }

        if (metadata.PageBreakBefore == true || (!metadata.PageBreakBefore.HasValue && fmt.PageBreakBefore == true))
        {
            _writer.Write("\\pagebb");
        }

        // Widow control is inverted: only an explicit false writes \nowidctlpar, because widow
        // control is taken as on otherwise.
        if (metadata.WidowControl == false || (!metadata.WidowControl.HasValue && fmt.WidowControl == false))
        {
            _writer.Write("\\nowidctlpar");  // отключен widow control
        }

        // The padding group is written after all paragraph controls and before the closing space.
        WriteMetadataBlockFormatting(fmt);

        // The space ends the last control word, so the paragraph text that follows is not read as
        // part of it.
        _writer.Write(" ");
    }

    /// <summary>
    /// Canonical output with preserved padding only: records padding on sides without a border in
    /// an ignorable group, so it is not lost as border spacing.
    /// </summary>
    private void WriteMetadataBlockFormatting(BlockFormatting fmt)
    {
        // All three conditions are required; in non-canonical output, padding travels only as
        // \brsp border spacing or not at all.
        if (!_options.PreservePadding ||
            !_options.IsCanonical ||
            fmt.Padding is null)
        {
            return;
        }

        Thickness padding = fmt.Padding.Value;
        // A missing border counts as zero on every side, so any positive padding qualifies.
        Thickness border = fmt.BorderThickness ?? default;
        // For example, padding top 4 with border top 1 does not qualify on its own, while padding
        // left 6 with no left border does.
        bool hasDeclaredPadding = (padding.Top > 0 && border.Top <= 0) ||
            (padding.Left > 0 && border.Left <= 0) ||
            (padding.Right > 0 && border.Right <= 0) ||
            (padding.Bottom > 0 && border.Bottom <= 0);
        if (!hasDeclaredPadding)
        {
            return;
        }

        // Once any side qualifies, all four sides are written, bordered ones included, with
        // negatives clamped to 0; padding left 6 DIPs becomes l:90.
        _writer.Write("{\\*\\acdpad ");
        _writer.Write("l:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Left)));
        _writer.Write(";t:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Top)));
        _writer.Write(";r:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Right)));
        _writer.Write(";b:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Bottom)));
        _writer.Write(";}");
    }

    /// <summary>
    /// A section counts as declared when it has section metadata, a non-empty page setup or its own
    /// first page.
    /// </summary>
    private bool IsCanonicalSectionDeclaration(SnapshotNode node) =>
        node.FormatMetadata is SectionFormatMetadata ||
        (node is SectionSnapshotNode sectionNode && !sectionNode.PageSetup.IsEmpty) ||
        HasSectionSpecificFirstPage(node);

    /// <summary>
    /// Writes \sectd and the section page size, margins and header/footer offsets in twips;
    /// metadata values win over the page setup.
    /// </summary>
    private void WriteSectionStart(SnapshotNode node)
    {
        _writer.Write("\\sectd");
        SectionFormatMetadata? metadata = node.FormatMetadata as SectionFormatMetadata;
        // A node that is not a SectionSnapshotNode gets a default page setup whose values are
        // null, so only metadata can add controls after \sectd.
        SectionPageSetup pageSetup = (node as SectionSnapshotNode)?.PageSetup ?? default;
        Thickness? pagePadding = pageSetup.PagePadding;

        // Metadata wins value by value: metadata that lacks a width still falls back to the page
        // setup width.
        WritePageSizeControls(
            "\\pgwsxn",
            metadata?.PageWidthTwips ?? ToPositiveSectionTwips(pageSetup.PageWidth));
        WritePageSizeControls(
            "\\pghsxn",
            metadata?.PageHeightTwips ?? ToPositiveSectionTwips(pageSetup.PageHeight));

        WritePageSizeControls(
            "\\marglsxn",
            metadata?.MarginLeftTwips ?? ToNonNegativeSectionTwips(pagePadding?.Left));
        WritePageSizeControls(
            "\\margrsxn",
            metadata?.MarginRightTwips ?? ToNonNegativeSectionTwips(pagePadding?.Right));
        WritePageSizeControls(
            "\\margtsxn",
            metadata?.MarginTopTwips ?? ToNonNegativeSectionTwips(pagePadding?.Top));
        WritePageSizeControls(
            "\\margbsxn",
            metadata?.MarginBottomTwips ?? ToNonNegativeSectionTwips(pagePadding?.Bottom));

        if (metadata?.Landscape == true)
        {
            _writer.Write("\\lndscpsxn");
        }

        // \titlepg is also written for the first root section when the document has any first-page
        // band, so that band is shown.
        if (metadata?.TitlePage == true || HasSectionSpecificFirstPage(node))
        {
            _writer.Write("\\titlepg");
        }

        // Header and footer distances come from metadata only; the page setup has no equivalent
        // here.
        WritePageSizeControls("\\headery", metadata?.HeaderDistanceTwips);
        WritePageSizeControls("\\footery", metadata?.FooterDistanceTwips);
        // The trailing space ends the last section control word before the section's content
        // begins.
        _writer.Write(" ");
    }

    /// <summary>
    /// Canonical-only ignorable group recording the section's box formatting. Lengths are twips;
    /// colours are written as raw ARGB decimal values, not colour-table indexes.
    /// </summary>
    private void WriteSectionProperties(
        BlockFormatting? blockFormatting,
        TextElementFormatting textFormatting,
        SnapshotNode node)
    {
        // Entries follow "begin;" as key:value; pairs, and the whole group closes after the page
        // setup keys.
        _writer.Write("{\\*\\acdsect begin;");
        if (blockFormatting.HasValue)
        {
            BlockFormatting fmt = blockFormatting.Value;
            // Zero sides are left out and negative ones are written as they are; a left margin of
            // 10 DIPs gives "ml:150;".
            if (fmt.Margin is { } margin)
            {
                if (margin.Left != 0)
                {
                    _writer.Write("ml:");
                    WriteNum(ConvertDipsToTwips(margin.Left));
                    _writer.Write(";");
                }
                if (margin.Top != 0)
                {
                    _writer.Write("mt:");
                    WriteNum(ConvertDipsToTwips(margin.Top));
                    _writer.Write(";");
                }
                if (margin.Right != 0)
                {
                    _writer.Write("mr:");
                    WriteNum(ConvertDipsToTwips(margin.Right));
                    _writer.Write(";");
                }
                if (margin.Bottom != 0)
                {
                    _writer.Write("mb:");
                    WriteNum(ConvertDipsToTwips(margin.Bottom));
                    _writer.Write(";");
                }
            }
            if (fmt.Padding is { } padding)
            {
                if (padding.Left != 0)
                {
                    _writer.Write("pl:");
                    WriteNum(ConvertDipsToTwips(padding.Left));
                    _writer.Write(";");
                }
                if (padding.Top != 0)
                {
                    _writer.Write("pt:");
                    WriteNum(ConvertDipsToTwips(padding.Top));
                    _writer.Write(";");
                }
                if (padding.Right != 0)
                {
                    _writer.Write("pr:");
                    WriteNum(ConvertDipsToTwips(padding.Right));
                    _writer.Write(";");
                }
                if (padding.Bottom != 0)
                {
                    _writer.Write("pb:");
                    WriteNum(ConvertDipsToTwips(padding.Bottom));
                    _writer.Write(";");
                }
            }
            if (fmt.BorderThickness is { } border)
            {
                if (border.Left != 0)
                {
                    _writer.Write("bl:");
                    WriteNum(ConvertDipsToTwips(border.Left));
                    _writer.Write(";");
                }
                if (border.Top != 0)
                {
                    _writer.Write("bt:");
                    WriteNum(ConvertDipsToTwips(border.Top));
                    _writer.Write(";");
                }
                if (border.Right != 0)
                {
                    _writer.Write("br:");
                    WriteNum(ConvertDipsToTwips(border.Right));
                    _writer.Write(";");
                }
                if (border.Bottom != 0)
                {
                    _writer.Write("bb:");
                    WriteNum(ConvertDipsToTwips(border.Bottom));
                    _writer.Write(";");
                }
            }
            if (fmt.BorderBrushArgb is { } brushArgb)
            {
                if (brushArgb != 0)
                {
                    _writer.Write("bc:");
                    // The uint is written in decimal, so opaque blue 0xFF0000FF appears as
                    // bc:4278190335;.
                    _writer.Write(brushArgb);
                    _writer.Write(";");
                }
            }
            // Alignment is written whenever it is set, left included; values outside the four
            // known ones are written as "l".
            if (fmt.TextAlignment is { } align)
            {
                _writer.Write("ta:");
                _writer.Write(align switch
                {
                    TextAlignment.Left => "l",
                    TextAlignment.Center => "c",
                    TextAlignment.Right => "r",
                    TextAlignment.Justify => "j",
                    _ => "l"
                });
                _writer.Write(";");
            }
            if (fmt.FlowDirection is { } dir)
            {
                // Only right-to-left is recorded; left-to-right is the assumed default and writes
                // nothing.
                if (dir == FlowDirection.RightToLeft)
                {
                    _writer.Write("fd:rtl;");
                }
            }
        }

        // The background is written even when the section has no BlockFormatting.
        if (textFormatting.BackgroundArgb is not null)
        {
            if (textFormatting.BackgroundArgb.Value != 0)
            {
                _writer.Write("bg:");
                _writer.Write(textFormatting.BackgroundArgb.Value);
                _writer.Write(";");
            }
        }

        // The page setup keys go inside the same ignorable group, before its closing brace.
        WriteSectionPageSetupDirectives(node);
        _writer.Write("}");
    }

    /// <summary>
    /// Carries the same values as WriteSectionStart as key:value pairs for the canonical group. It
    /// writes top margin before right, and uses the non-section twip helpers, which apply the same
    /// rules.
    /// </summary>
    private void WriteSectionPageSetupDirectives(SnapshotNode node)
    {
        SectionFormatMetadata? metadata = node.FormatMetadata as SectionFormatMetadata;
        SectionPageSetup pageSetup = (node as SectionSnapshotNode)?.PageSetup ?? default;
        Thickness? pagePadding = pageSetup.PagePadding;

        WritePageSetupKey(
            "pw",
            metadata?.PageWidthTwips ?? ToPositiveTwips(pageSetup.PageWidth));
        WritePageSetupKey(
            "ph",
            metadata?.PageHeightTwips ?? ToPositiveTwips(pageSetup.PageHeight));

        WritePageSetupKey(
            "pml",
            metadata?.MarginLeftTwips ?? ToNonNegativeTwips(pagePadding?.Left));
        WritePageSetupKey(
            "pmt",
            metadata?.MarginTopTwips ?? ToNonNegativeTwips(pagePadding?.Top));
        WritePageSetupKey(
            "pmr",
            metadata?.MarginRightTwips ?? ToNonNegativeTwips(pagePadding?.Right));
        WritePageSetupKey(
            "pmb",
            metadata?.MarginBottomTwips ?? ToNonNegativeTwips(pagePadding?.Bottom));

        WritePageSetupKey("hdy", metadata?.HeaderDistanceTwips);
        WritePageSetupKey("fty", metadata?.FooterDistanceTwips);
        if (metadata?.Landscape == true)
        {
            _writer.Write("lnd:1;");
        }

        if (metadata?.TitlePage == true || HasSectionSpecificFirstPage(node))
        {
            _writer.Write("ttl:1;");
        }
    }

    /// <summary>
    /// A separate ignorable group; the caller writes any closing \par before it so the last
    /// paragraph stays inside the section.
    /// </summary>
    private void WriteSectionEnd()
    {
        _writer.Write("{\\*\\acdsect end;}");
    }

    /// <summary>
    /// A null value writes neither the control word nor a number.
    /// </summary>
    private void WritePageSizeControls(
        string word,
        int? value)
    {
        if (!value.HasValue)
        {
            return;
        }

        _writer.Write(word);
        WriteNum(value.Value);
    }

    /// <summary>
    /// A null value writes no key at all, not an empty entry.
    /// </summary>
    private void WritePageSetupKey(
        string key,
        int? value)
    {
        if (!value.HasValue)
        {
            return;
        }

        _writer.Write(key);
        _writer.Write(":");
        WriteNum(value.Value);
        _writer.Write(";");
    }

    /// <summary>
    /// Page width and height must be positive; NaN and non-positive values give null so nothing is
    /// written.
    /// </summary>
    internal static int? ToPositiveSectionTwips(double? dips)
    {
        // For example, 0 or -5 give null, and 816 gives 12240.
        if (!dips.HasValue || double.IsNaN(dips.Value) || !(dips.Value > 0))
        {
            return null;
        }

        return ConvertDipsToTwips(dips.Value);
    }

    /// <summary>
    /// Margins may be zero but not negative or NaN.
    /// </summary>
    internal static int? ToNonNegativeSectionTwips(double? dips)
    {
        // For example, -1 gives null, while 0 gives 0 and still writes the margin.
        if (!dips.HasValue || double.IsNaN(dips.Value) || !(dips.Value >= 0))
        {
            return null;
        }

        return ConvertDipsToTwips(dips.Value);
    }

    /// <summary>
    /// Same rule as ToPositiveSectionTwips; used for the canonical page setup keys.
    /// </summary>
    internal static int? ToPositiveTwips(double? dips)
    {
        if (!dips.HasValue || double.IsNaN(dips.Value) || !(dips.Value > 0))
        {
            return null;
        }

        return ConvertDipsToTwips(dips.Value);
    }

    /// <summary>
    /// Same rule as ToNonNegativeSectionTwips; used for the canonical margin keys.
    /// </summary>
    internal static int? ToNonNegativeTwips(double? dips)
    {
        if (!dips.HasValue || double.IsNaN(dips.Value) || !(dips.Value >= 0))
        {
            return null;
        }

        return ConvertDipsToTwips(dips.Value);
    }

    /// <summary>
    /// Семантическая модель → RTF без метаданных.
    /// </summary>
    private void WriteSemanticBlockFormatting(
        BlockFormatting fmt,
        SnapshotNode node,
        BlockFormatting? fallbackFormatting = null)
    {
        // Выравнивание
        if (fmt.TextAlignment.HasValue)
        {
            // Without metadata, alignment comes only from the semantic value; left and unset write
            // nothing.
            switch (fmt.TextAlignment.Value)
            {
                case TextAlignment.Left:
                    // \ql — дефолт, писать не обязательно
                    break;
                case TextAlignment.Center:
                    _writer.Write("\\qc");
                    break;
                case TextAlignment.Right:
                    _writer.Write("\\qr");
                    break;
                case TextAlignment.Justify:
                    _writer.Write("\\qj");
                    break;
            }
        }

        // Tab stops
        if (fmt.TabStopPositions is not null && fmt.TabStopPositions.Length > 0)
        {
            // Positions are DIPs converted to twips; every stop is left aligned with no leader,
            // since the semantic model carries neither.
            foreach (double pos in fmt.TabStopPositions)
            {
                _writer.Write("\\tx");
                WriteNum(ConvertDipsToTwips(pos));
            }
        }

        // Управление страницами
        if (fmt.PageBreakBefore == true)
        {
            _writer.Write("\\pagebb");
        }

        if (fmt.KeepWithNext == true)
        {
            _writer.Write("\\keepn");
        }

        if (fmt.KeepTogether == true)
        {
            _writer.Write("\\keep");
        }

        // Only an explicit false writes \nowidctlpar; null and true leave widow control on.
        if (fmt.WidowControl == false)
        {
            _writer.Write("\\nowidctlpar");
        }

        // Computed before borders are written, so the container's left border is used only when
        // the paragraph has no left border of its own.
        bool hasLeftBorder = fmt.BorderThickness.HasValue && fmt.BorderThickness.Value.Left > 0;

        // Границы
        if (fmt.BorderThickness.HasValue)
        {
            Thickness border = fmt.BorderThickness.Value;
            Thickness? padding = fmt.Padding;
            // Each side gets a single solid border with a colour only when the brush is nonzero.
            // Padding on that side becomes \brsp: border top 1 with padding top 4 gives
            // \brdrt\brdrs\brdrw15\brsp60. Padding on a side without a border is not written here.
            if (border.Top > 0)
            {
                _writer.Write("\\brdrt\\brdrs\\brdrw");
                WriteNum(ConvertDipsToTwips(border.Top));
                if (fmt.BorderBrushArgb.HasValue)
                {
                    if (fmt.BorderBrushArgb.Value != 0)
                    {
                        _writer.Write("\\brdrcf");
                        WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
                    }
                }
                if (padding.HasValue)
                {
                    if (padding.Value.Top > 0)
                    {
                        _writer.Write("\\brsp");
                        WriteNum(ConvertDipsToTwips(padding.Value.Top));
                    }
                }
            }
            if (border.Left > 0)
            {
                _writer.Write("\\brdrl\\brdrs\\brdrw");
                WriteNum(ConvertDipsToTwips(border.Left));
                if (fmt.BorderBrushArgb.HasValue)
                {
                    if (fmt.BorderBrushArgb.Value != 0)
                    {
                        _writer.Write("\\brdrcf");
                        WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
                    }
                }
                if (padding.HasValue)
                {
                    if (padding.Value.Left > 0)
                    {
                        _writer.Write("\\brsp");
                        WriteNum(ConvertDipsToTwips(padding.Value.Left));
                    }
                }
            }
            if (border.Right > 0)
            {
                _writer.Write("\\brdrr\\brdrs\\brdrw");
                WriteNum(ConvertDipsToTwips(border.Right));
                if (fmt.BorderBrushArgb.HasValue)
                {
                    if (fmt.BorderBrushArgb.Value != 0)
                    {
                        _writer.Write("\\brdrcf");
                        WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
                    }
                }
                if (padding.HasValue)
                {
                    if (padding.Value.Right > 0)
                    {
                        _writer.Write("\\brsp");
                        WriteNum(ConvertDipsToTwips(padding.Value.Right));
                    }
                }
            }
            if (border.Bottom > 0)
            {
                _writer.Write("\\brdrb\\brdrs\\brdrw");
                WriteNum(ConvertDipsToTwips(border.Bottom));
                if (fmt.BorderBrushArgb.HasValue)
                {
                    if (fmt.BorderBrushArgb.Value != 0)
                    {
                        _writer.Write("\\brdrcf");
                        WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
                    }
                }
                if (padding.HasValue)
                {
                    if (padding.Value.Bottom > 0)
                    {
                        _writer.Write("\\brsp");
                        WriteNum(ConvertDipsToTwips(padding.Value.Bottom));
                    }
                }
            }
        }

        // Левая граница контейнера
        if (!hasLeftBorder && fallbackFormatting.HasValue)
        {
            // Only the container's left border is carried over, without colour-less padding
            // spacing; its top, right and bottom borders are not.
            if (fallbackFormatting.Value.BorderThickness.HasValue)
            {
                if (fallbackFormatting.Value.BorderThickness.Value.Left > 0)
                {
                    BlockFormatting fb = fallbackFormatting.Value;
                    _writer.Write("\\brdrl\\brdrs\\brdrw");
                    WriteNum(ConvertDipsToTwips(fb.BorderThickness!.Value.Left));
                    if (fb.BorderBrushArgb.HasValue)
                    {
                        if (fb.BorderBrushArgb.Value != 0)
                        {
                            _writer.Write("\\brdrcf");
                            WriteNum(GetColorIndex(fb.BorderBrushArgb.Value));
                        }
                    }
                }
            }
        }

        // Unlike the metadata path, any set background, zero included, gets a colour-table index
        // and \cbpat.
        if (node.TextElementFormatting.BackgroundArgb.HasValue)
        {
            int idx = GetColorIndex(node.TextElementFormatting.BackgroundArgb.Value);
            _writer.Write("\\cbpat");
            WriteNum(idx);
        }

        if (fmt.TextIndent.HasValue)
        {
            if (fmt.TextIndent.Value != 0)
            {
                _writer.Write("\\fi");
                WriteNum(ConvertDipsToTwips(fmt.TextIndent.Value));
            }
        }

        // Отступы: li суммируется с Margin/Padding.Left контейнера
        double extraLeft = 0;
        // Container margin and padding add to the left indent. A container with margin 10 and
        // padding 5 and a paragraph margin of 20 give 35 DIPs, written as \li525.
        if (fallbackFormatting.HasValue)
        {
            BlockFormatting fb = fallbackFormatting.Value;
            if (fb.Margin.HasValue)
            {
                extraLeft += fb.Margin.Value.Left;
            }

            if (fb.Padding.HasValue)
            {
                extraLeft += fb.Padding.Value.Left;
            }
        }

        double left = (fmt.Margin.HasValue ? fmt.Margin.Value.Left : 0) + extraLeft;
        // Right, top and bottom come only from the paragraph's own margin; with only a container
        // offset they are zero and skipped.
        if (fmt.Margin.HasValue || extraLeft > 0)
        {
            Thickness margin = fmt.Margin ?? default;
            // Left and right are written only when positive, while top and bottom accept negatives
            // and write any nonzero value.
            if (left > 0) { _writer.Write("\\li"); WriteNum(ConvertDipsToTwips(left)); }
            if (margin.Right > 0) { _writer.Write("\\ri"); WriteNum(ConvertDipsToTwips(margin.Right)); }
            if (margin.Top != 0) { _writer.Write("\\sb"); WriteNum(ConvertDipsToTwips(margin.Top)); }
            if (margin.Bottom != 0) { _writer.Write("\\sa"); WriteNum(ConvertDipsToTwips(margin.Bottom)); }
        }

        // Межстрочный интервал
        if (fmt.LineHeight.HasValue)
        {
            if (fmt.LineHeight.Value > 0)
            {
                // A negative \sl with \slmult0 means exact spacing. The minimum of 1 keeps tiny
                // heights from writing \sl-0; 0.05 DIP truncates to 0 and becomes 1.
                int twips = Math.Max(1, ConvertDipsToTwips(fmt.LineHeight.Value));
                _writer.Write("\\sl-");
                WriteNum(twips);
                _writer.Write("\\slmult0");
            }
        }

        // RTL
        if (fmt.FlowDirection.HasValue)
        {
            if (fmt.FlowDirection.Value == FlowDirection.RightToLeft)
            {
                _writer.Write("\\rtlpar");
            }
        }

        // The canonical padding group is written last, after every paragraph control.
        WriteMetadataBlockFormatting(fmt);
        _writer.Write(" ");
    }
}
