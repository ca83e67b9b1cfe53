/*
 * Writes table rows and works out table column geometry. WriteTableRow writes a \trowd row
 * definition with height, width, indent, shading and row borders, then one cell definition per
 * resolved grid slot ending in \cellx, then every cell's content, and closes with \row. Column
 * edges come from ResolveTableColumnEdges: cached twip widths first, then declared columns
 * resolved against the available width that BuildCellWidthMap measures, then an even split. When a
 * row has no border metadata, the table's border and brush fall back onto its outer cells through
 * TryGetCellBorder and AddFallbackSpacing.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Serialization.Rtf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;
using Avalonia.Media;

internal sealed partial class RtfWriter
{
    /// <summary>
    /// Writes a table row to the RTF output.
    /// </summary>
    private void WriteTableRow(
        DocumentSnapshot documentSnapshot,
        SnapshotNode rowSnapshot,
        int rowIndex,
        int totalRows,
        BlockFormatting? tableBlockFormatting,
        int[] columnEdges,
        IReadOnlyList<TableCellSlot> resolvedCells,
        ref RunState prevFmt,
        ref bool isFirstItem)
    {
        ThrowIfCancellationRequested();

        // \trowd resets all row properties, so every row writes its full definition again.
        _writer.Write("\\trowd");
        bool wroteRowMetadata = false;
        if (rowSnapshot.FormatMetadata is TableFormatMetadata rowMetadata)
        {
            // A row height from metadata is already twips; the minimum-height fallback below
            // applies only when none was written.
            if (rowMetadata.RowHeightTwips is int height && height != 0)
            {
                _writer.Write("\\trrh");
                WriteNum(height);
                wroteRowMetadata = true;
            }

            if (rowMetadata.IsHeaderRow == true)
            {
                _writer.Write("\\trhdr");
            }

            if (rowMetadata.KeepTogether == true)
            {
                _writer.Write("\\trkeep");
            }
        }

        // A positive \trrh is a minimum height, so 20 DIPs gives \trrh300 and the row can still
        // grow.
        if (!wroteRowMetadata &&
            rowSnapshot is BlockSnapshotNode blockRow &&
            blockRow.BlockFormatting.MinHeight is { } minHeight &&
            minHeight > 0)
        {
            _writer.Write("\\trrh");
            WriteNum(ConvertDipsToTwips(minHeight));
        }

        // Autofit is turned off so readers keep the computed widths.
        _writer.Write("\\trautofit0");

        // The table width is the last cumulative edge; with no edges, no width is written.
        if (columnEdges.Length != 0)
        {
            int tableWidth = columnEdges[^1];
            _writer.Write("\\trwWidth");
            WriteNum(tableWidth);
            // Width type 3 means twips.
            _writer.Write("\\trftsWidth3");
        }

        // Only the left margin becomes \trleft; the top, right and bottom margins go to the
        // canonical margin group.
        if (tableBlockFormatting is { } tableFormatting &&
            tableFormatting.Margin is { } tableMargin &&
            tableMargin.Left != 0)
        {
            _writer.Write("\\trleft");
            WriteNum(ConvertDipsToTwips(tableMargin.Left));
        }

        TextElementFormatting rowTextFormatting = rowSnapshot.TextElementFormatting;
        if (rowTextFormatting.BackgroundArgb is { } rowBackground && rowBackground != 0)
        {
            _writer.Write("\\trcbpat");
            WriteNum(GetColorIndex(rowBackground));
        }

        // This table brush index becomes the default colour for metadata row borders that have no
        // colour index of their own.
        bool hasCellBorders = false;
        int? borderColorIndex = null;
        if (tableBlockFormatting is { } tableBorders && tableBorders.BorderBrushArgb is { } tableBrush && tableBrush != 0)
        {
            borderColorIndex = GetColorIndex(tableBrush);
        }

        // Any row border in metadata sets hasCellBorders, which turns off the table border
        // fallback for this row and for its cells.
        if (rowSnapshot.FormatMetadata is TableFormatMetadata borderMetadata)
        {
            WriteTableBorder("\\trbrdrt", borderMetadata.RowBorderTop, borderColorIndex);
            WriteTableBorder("\\trbrdrl", borderMetadata.RowBorderLeft, borderColorIndex);
            WriteTableBorder("\\trbrdrr", borderMetadata.RowBorderRight, borderColorIndex);
            WriteTableBorder("\\trbrdrb", borderMetadata.RowBorderBottom, borderColorIndex);
            hasCellBorders = borderMetadata.RowBorderTop.HasValue ||
                borderMetadata.RowBorderLeft.HasValue ||
                borderMetadata.RowBorderRight.HasValue ||
                borderMetadata.RowBorderBottom.HasValue;
        }

        // Without row border metadata, the table border is drawn on the outer edges: top only on
        // the first row, bottom only on the last.
        if (!hasCellBorders &&
            tableBlockFormatting.HasValue &&
            TryGetCellBorder(tableBlockFormatting.Value, out Thickness rowBorder, out uint? rowBorderBrush))
        {
            // Both choices come from the table brush, so the colour index is null when that brush
            // is missing or zero.
            int? defaultBorderColor = rowBorderBrush.HasValue && rowBorderBrush.Value != 0
                ? GetColorIndex(rowBorderBrush.Value)
                : borderColorIndex;
            bool firstRow = rowIndex == 0;
            bool lastRow = rowIndex == totalRows - 1;
            // Left and right outer borders are written on every row, since each row draws its own
            // side edges.
            if (firstRow && rowBorder.Top > 0)
            {
                WriteTableBorder("\\trbrdrt", CreateCellBorder(rowBorder.Top, defaultBorderColor), null);
            }

            if (rowBorder.Left > 0)
            {
                WriteTableBorder("\\trbrdrl", CreateCellBorder(rowBorder.Left, defaultBorderColor), null);
            }

            if (rowBorder.Right > 0)
            {
                WriteTableBorder("\\trbrdrr", CreateCellBorder(rowBorder.Right, defaultBorderColor), null);
            }

            if (lastRow && rowBorder.Bottom > 0)
            {
                WriteTableBorder("\\trbrdrb", CreateCellBorder(rowBorder.Bottom, defaultBorderColor), null);
            }
        }

        Thickness fallbackBorder = default;
        uint? fallbackBrushArgb = null;
        // The same lookup is repeated to get the border that outer cells inherit when they set
        // none.
        bool hasTableFallbackBorder = !hasCellBorders &&
            tableBlockFormatting.HasValue &&
            TryGetCellBorder(tableBlockFormatting.Value, out fallbackBorder, out fallbackBrushArgb);

        bool isTopRow = rowIndex == 0;
        bool isBottomRow = rowIndex == totalRows - 1;
        // Is -1 when there are no edges.
        int lastEdgeIndex = columnEdges.Length - 1;
        foreach (TableCellSlot slot in resolvedCells)
        {
            // The right edge is clamped to the last column, so a span running past the grid ends
            // at the table edge.
            int rightEdgeIndex = Math.Min(slot.Column + slot.ColumnSpan - 1, lastEdgeIndex);
            // With edges [3000, 6000, 9000], a slot at column 1 spanning 2 gets right 9000, left
            // 3000 and width 6000. A slot at column 3 clamps both edges to 9000, and its width of
            // 0 is raised to 1.
            int cellRight = columnEdges.Length != 0 ? columnEdges[rightEdgeIndex] : 0;
            int cellLeft = slot.Column == 0
                ? 0
                : columnEdges[Math.Min(slot.Column - 1, lastEdgeIndex)];
            // A cell is never narrower than one twip.
            int clWidth = Math.Max(1, cellRight - cellLeft);

            // Merged continuation cells need their own \clvmrg slot so columns stay aligned; their
            // formatting and content come from the first cell.
            if (slot.IsContinuation)
            {
                _writer.Write("\\clvmrg");
            }
            else if (slot.RowSpan > 1)
            {
                // \clvmgf marks only the first cell of a vertical merge, and only when its span is
                // more than one row.
                _writer.Write("\\clvmgf");
            }

            // Continuation slots get no own formatting, so they can show only the table's fallback
            // outer borders.
            BlockFormatting? cellFormatting = !slot.IsContinuation && slot.Node is BlockSnapshotNode cellBlock
                ? cellBlock.BlockFormatting
                : null;
            // For the top-left cell of a table with a 1 DIP border and cells with no borders, this
            // gives top and left borders of 1 while the right and bottom stay 0.
            BlockFormatting spacingFormatting = AddFallbackSpacing(
                cellFormatting,
                hasTableFallbackBorder ? fallbackBorder : default,
                hasTableFallbackBorder ? fallbackBrushArgb : null,
                isTopRow: isTopRow,
                isBottomRow: isBottomRow,
                isLeftCell: slot.Column == 0,
                isRightCell: rightEdgeIndex == lastEdgeIndex);
            WriteCellFormatting(spacingFormatting);

            if (!slot.IsContinuation &&
                cellFormatting is { } cellBlockFormatting &&
                cellBlockFormatting.VerticalAlignment is { } verticalAlignment)
            {
                // Top and any other value write nothing, because top is the default cell
                // alignment.
                switch (verticalAlignment)
                {
                    case VerticalAlignment.Center:
                        _writer.Write("\\clvertalc");
                        break;
                    case VerticalAlignment.Bottom:
                        _writer.Write("\\clvertalb");
                        break;
                }
            }

            if (!slot.IsContinuation)
            {
                TextElementFormatting textElementFormatting = slot.Node.TextElementFormatting;
                if (textElementFormatting.BackgroundArgb is { } cellBackground && cellBackground != 0)
                {
                    _writer.Write("\\clcbpat");
                    WriteNum(GetColorIndex(cellBackground));
                }
            }

            // Each cell carries its width as \clwWidth in twips and its right edge as \cellx,
            // which is measured from the table's left edge, not from the previous cell.
            _writer.Write("\\clwWidth");
            WriteNum(clWidth);
            _writer.Write("\\clftsWidth3");
            _writer.Write("\\cellx");
            WriteNum(cellRight);
        }

        // The space ends the cell definitions before the content that follows.
        _writer.Write(" ");

        // Content is written in the same slot order as the definitions, so the nth \cell matches
        // the nth \cellx.
        foreach (TableCellSlot slot in resolvedCells)
        {
            if (slot.IsContinuation)
            {
                WriteEmptyTableCell(ref prevFmt);
            }
            else
            {
                WriteTableCellContent(documentSnapshot, slot.Node, ref prevFmt);
            }
        }

        _writer.Write("\\row ");
        // The caller resets this to true after the last row, so the table's final \row is not
        // followed by a \par.
        isFirstItem = false;
    }

    /// <summary>
    /// Returns the table's border. A brush with no positive thickness still means a 1 DIP border on
    /// every side; no thickness and no brush gives false.
    /// </summary>
    private static bool TryGetCellBorder(
        BlockFormatting formatting,
        out Thickness border,
        out uint? brushArgb)
    {
        // For example, no thickness with a brush of 0xFF000000 gives a 1 DIP border and true,
        // while a 2 DIP top with no brush gives true and no colour.
        border = formatting.BorderThickness ?? default;
        brushArgb = formatting.BorderBrushArgb;
        if (!formatting.BorderThickness.HasValue ||
            (border.Top <= 0 && border.Left <= 0 && border.Right <= 0 && border.Bottom <= 0))
        {
            if (!brushArgb.HasValue || brushArgb.Value == 0)
            {
                return false;
            }

            border = new Thickness(1);
        }

        return true;
    }

    private static RtfBorderMetadata CreateCellBorder(double size, int? colorIndex)
    {
        // This rounds where ConvertDipsToTwips truncates: 0.25 DIP gives 4 here but 3 there.
        // Negative sizes become 0, and SpaceTwips 0 means no \brsp is written.
        int width = (int)Math.Max(0, Math.Round(size * TwipsPerDip));
        return new RtfBorderMetadata
        {
            Type = "brdrs",
            WidthTwips = width,
            ColorIndex = colorIndex,
            SpaceTwips = 0
        };
    }

    private void WriteTableCellContent(DocumentSnapshot documentSnapshot, SnapshotNode cellSnapshot, ref RunState prevFmt)
    {
        ThrowIfCancellationRequested();

        // Each cell starts its own paragraph sequence, so the first paragraph in a cell has no
        // leading \par. The run state is still shared across cells.
        bool isFirstInlineInParagraph = true;
        foreach (SnapshotNode child in cellSnapshot.Children)
        {
            WriteNestedCellContent(documentSnapshot, child, ref prevFmt, ref isFirstInlineInParagraph);
        }

        // \cell ends the cell even when it has no paragraphs.
        _writer.Write("\\cell ");
    }

    /// <summary>
    /// A merged continuation cell holds one empty paragraph marked \intbl so readers count the
    /// cell.
    /// </summary>
    private void WriteEmptyTableCell(ref RunState prevFmt)
    {
        // \plain resets character formatting, so the tracked state goes back to the default font
        // to stay in step.
        _writer.Write("\\pard\\plain");
        prevFmt = new RunState { fontIndex = _defaultFontIndex };
        _writer.Write("\\intbl\\cell ");
    }

    private void WriteNestedCellContent(
        DocumentSnapshot documentSnapshot,
        SnapshotNode node,
        ref RunState prevFmt,
        ref bool isFirstInlineInParagraph)
    {
        // Cell paragraphs are separated by \par; the last one has no \par of its own and is ended
        // by the \cell that follows.
        if (node.Kind == TextDocumentNodeKind.Paragraph)
        {
            if (!isFirstInlineInParagraph)
            {
                _writer.Write("\\par ");
            }

            isFirstInlineInParagraph = false;
            _writer.Write("\\pard\\plain");
            prevFmt = new RunState { fontIndex = _defaultFontIndex };
            if (node is BlockSnapshotNode blockSnapshot)
            {
                WriteTableCellParagraphFormatting(blockSnapshot.BlockFormatting);
            }

            // \intbl keeps the paragraph in the table, and the space ends the control words before
            // the text.
            _writer.Write("\\intbl ");
            WriteBlockChildContent(documentSnapshot, node, ref prevFmt);
            return;
        }

        if (node.Kind == TextDocumentNodeKind.List)
        {
            // Lists in cells start at nesting level 0 and write \intbl on each of their
            // paragraphs.
            WriteList(documentSnapshot, node, 0, ref prevFmt, ref isFirstInlineInParagraph, insideCell: true);
            return;
        }

        // Any other node, a nested table included, is descended into, so its paragraphs are
        // written as plain paragraphs of this cell.
        for (int idx = 0; idx < node.Children.Count; idx++)
        {
            WriteNestedCellContent(
                documentSnapshot,
                node.Children[idx],
                ref prevFmt,
                ref isFirstInlineInParagraph);
        }
    }

    /// <summary>
    /// Cell paragraphs get only alignment, exact line height, first-line indent and margins;
    /// borders, tab stops and pagination flags are not written.
    /// </summary>
    private void WriteTableCellParagraphFormatting(BlockFormatting formatting)
    {
        if (formatting.TextAlignment is { } alignment)
        {
            switch (alignment)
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

        if (formatting.LineHeight is double lineHeight && lineHeight > 0)
        {
            int spacing = Math.Max(1, ConvertDipsToTwips(lineHeight));
            _writer.Write("\\sl-");
            WriteNum(spacing);
            _writer.Write("\\slmult0");
        }

        if (formatting.TextIndent is double indent && indent != 0)
        {
            _writer.Write("\\fi");
            WriteNum(ConvertDipsToTwips(indent));
        }

        // Left and right must be positive, while top and bottom accept any nonzero value,
        // negatives included.
        if (formatting.Margin is { } margin)
        {
            if (margin.Left > 0)
            {
                _writer.Write("\\li");
                WriteNum(ConvertDipsToTwips(margin.Left));
            }

            if (margin.Right > 0)
            {
                _writer.Write("\\ri");
                WriteNum(ConvertDipsToTwips(margin.Right));
            }

            if (margin.Top != 0)
            {
                _writer.Write("\\sb");
                WriteNum(ConvertDipsToTwips(margin.Top));
            }

            if (margin.Bottom != 0)
            {
                _writer.Write("\\sa");
                WriteNum(ConvertDipsToTwips(margin.Bottom));
            }
        }
    }

    private void WriteCellFormatting(BlockFormatting formatting)
    {
        WriteCellBordersAndPadding(formatting);
    }

    /// <summary>
    /// Applies the table's outer border to cells on the table edges only where the cell sets none;
    /// inner cells keep their own formatting.
    /// </summary>
    private static BlockFormatting AddFallbackSpacing(
        BlockFormatting? formatting,
        Thickness fallbackBorder,
        uint? fallbackBrush,
        bool isTopRow, bool isBottomRow,
        bool isLeftCell, bool isRightCell)
    {
        // A continuation or non-block cell starts from the default formatting, so only the
        // fallback sides can add a border.
        BlockFormatting cell = formatting ?? BlockFormatting.Default;
        Thickness border = cell.BorderThickness ?? default;
        bool hasRealBorder = false;
        double adjTop = border.Top, adjLeft = border.Left;
        double adjRight = border.Right, adjBottom = border.Bottom;

        // The table border fills a side only on the matching outer edge and only where the cell's
        // own border is zero or negative.
        if (isTopRow && border.Top <= 0 && fallbackBorder.Top > 0)
        {
            adjTop = fallbackBorder.Top; hasRealBorder = true;
        }

        if (isBottomRow && border.Bottom <= 0 && fallbackBorder.Bottom > 0)
        {
            adjBottom = fallbackBorder.Bottom; hasRealBorder = true;
        }

        if (isLeftCell && border.Left <= 0 && fallbackBorder.Left > 0)
        {
            adjLeft = fallbackBorder.Left; hasRealBorder = true;
        }

        if (isRightCell && border.Right <= 0 && fallbackBorder.Right > 0)
        {
            adjRight = fallbackBorder.Right; hasRealBorder = true;
        }

        // With nothing borrowed, the cell formatting is returned unchanged, brush included.
        if (!hasRealBorder)
        {
            return cell;
        }

        var updated = cell;
        // Sides not taken from the table keep the cell's own values, so an inner border of 0.5
        // survives next to an inherited outer edge.
        updated.BorderThickness = new Thickness(adjLeft, adjTop, adjRight, adjBottom);
        uint? brush = cell.BorderBrushArgb;
        // The cell's own brush wins; the table brush applies only when the cell has none.
        updated.BorderBrushArgb = brush ?? fallbackBrush;
        return updated;
    }

    private void WriteCellBordersAndPadding(BlockFormatting formatting)
    {
        Thickness border = formatting.BorderThickness ?? default;
        Thickness padding = formatting.Padding ?? default;
        bool hasBorder = border.Top > 0 || border.Left > 0 || border.Right > 0 || border.Bottom > 0;
        bool hasPadding = padding.Top > 0 || padding.Left > 0 || padding.Right > 0 || padding.Bottom > 0;
        // Cells with neither a positive border nor positive padding add no cell controls at all.
        if (!hasBorder && !hasPadding)
        {
            return;
        }

        uint? brushArgb = formatting.BorderBrushArgb;
        if (hasBorder)
        {
            if (border.Top > 0)
            {
                WriteCellBorderControl("\\clbrdrt", border.Top, brushArgb);
            }

            if (border.Left > 0)
            {
                WriteCellBorderControl("\\clbrdrl", border.Left, brushArgb);
            }

            if (border.Right > 0)
            {
                WriteCellBorderControl("\\clbrdrr", border.Right, brushArgb);
            }

            if (border.Bottom > 0)
            {
                WriteCellBorderControl("\\clbrdrb", border.Bottom, brushArgb);
            }
        }

        if (hasPadding)
        {
            WriteCellPaddingControl(padding);
        }
    }

    /// <summary>
    /// Every cell border is single solid; a zero or missing brush writes no \brdrcf, so the
    /// reader's default colour applies.
    /// </summary>
    private void WriteCellBorderControl(
        string word,
        double size,
        uint? brushArgb)
    {
        _writer.Write(word);
        _writer.Write("\\brdrs\\brdrw");
        WriteNum(ConvertDipsToTwips(size));
        if (brushArgb.HasValue && brushArgb.Value != 0)
        {
            _writer.Write("\\brdrcf");
            WriteNum(GetColorIndex(brushArgb.Value));
        }
    }

    private void WriteCellPaddingControl(Thickness padding)
    {
        // Values are truncated before the positive check, so padding under 1/15 DIP becomes 0 and
        // is skipped.
        int left = ConvertDipsToTwips(padding.Left);
        int top = ConvertDipsToTwips(padding.Top);
        int right = ConvertDipsToTwips(padding.Right);
        int bottom = ConvertDipsToTwips(padding.Bottom);

        if (left > 0)
        {
            // The fts value 3 marks each padding value as twips.
            _writer.Write("\\clpadfl3\\clpadl");
            WriteNum(left);
        }

        if (top > 0)
        {
            _writer.Write("\\clpadft3\\clpadt");
            WriteNum(top);
        }

        if (right > 0)
        {
            _writer.Write("\\clpadfr3\\clpadr");
            WriteNum(right);
        }

        if (bottom > 0)
        {
            _writer.Write("\\clpadfb3\\clpadb");
            WriteNum(bottom);
        }
    }

    private void WriteTableBorder(
        string key,
        RtfBorderMetadata? metadata,
        int? defaultColorIndex = null)
    {
        if (metadata is null)
        {
            return;
        }

        // The key already includes its backslash, while the stored border type gets one added
        // here.
        _writer.Write(key);
        _writer.Write('\\');
        _writer.Write(metadata.Value.Type);
        _writer.Write("\\brdrw");
        WriteNum(metadata.Value.WidthTwips);
        // The border's own colour index wins; the table brush index is only the default.
        int? colorIndex = metadata.Value.ColorIndex ?? defaultColorIndex;
        if (colorIndex.HasValue)
        {
            _writer.Write("\\brdrcf");
            WriteNum(colorIndex.Value);
        }

        // Zero and negative spacing write nothing.
        if (metadata.Value.SpaceTwips > 0)
        {
            _writer.Write("\\brsp");
            WriteNum(metadata.Value.SpaceTwips);
        }
    }

    /// <summary>
    /// Resolves the cumulative column edges of a table in twips.
    /// Uses cached twip widths first, then declared column widths,
    /// then an even split of the available content width.
    /// </summary>
    private int[] ResolveTableColumnEdges(
        DocumentSnapshot documentSnapshot,
        SnapshotNode tableNode,
        TableSnapshotNode? tableSnapshot,
        int columnCount)
    {
        // A table with no columns has no edges, and the row writer then skips the width and uses 0
        // for every \cellx.
        if (columnCount <= 0)
        {
            return [];
        }

        // Declared formatting columns come first, metadata column widths only when there are none.
        TableColumnWidth[]? previousColumnWidths =
            tableSnapshot?.TableFormatting.Columns;
        if ((previousColumnWidths is null || previousColumnWidths.Length == 0) &&
            tableNode.FormatMetadata is TableFormatMetadata tableMetadata)
        {
            previousColumnWidths = tableMetadata.ColumnWidths;
        }

        if (previousColumnWidths is null || previousColumnWidths.Length == 0)
        {
            return ResolveEvenTableColumnEdges(documentSnapshot, tableNode, columnCount);
        }

        // Cached twip widths are used only when some declared widths exist. Cached [2000, 3000]
        // with three columns gives edges [2000, 5000, 6000]; cached widths beyond the column count
        // are ignored.
        if (tableNode.FormatMetadata is TableFormatMetadata metadata &&
            metadata.OriginalColumnWidthsTwips is { Length: > 0 } cachedWidths)
        {
            var cached = new int[columnCount];
            int cumulative = 0;
            int cachedLimit = Math.Min(cachedWidths.Length, columnCount);
            for (int i = 0; i < cachedLimit; i++)
            {
                cumulative += cachedWidths[i];
                cached[i] = cumulative;
            }

            // Columns beyond the cached widths get 1000 twips each.
            if (cachedLimit < columnCount)
            {
                int extraWidth = 1000;
                for (int i = cachedLimit; i < columnCount; i++)
                {
                    cumulative += extraWidth;
                    cached[i] = cumulative;
                }
            }

            return cached;
        }

        // Picks the same list as previousColumnWidths above, in the same order of preference.
        TableColumnWidth[] columns =
            tableSnapshot?.TableFormatting.Columns is { Length: > 0 } formattingColumns
                ? formattingColumns
                : tableNode.FormatMetadata is TableFormatMetadata { ColumnWidths: { Length: > 0 } metadataColumns }
                    ? metadataColumns
                    : [];

        if (columns.Length == 0)
        {
            return ResolveEvenTableColumnEdges(documentSnapshot, tableNode, columnCount);
        }

        int visibleColumns = Math.Min(columns.Length, columnCount);
        var edges = new int[columnCount];
        int cumulativeWidth = 0;
        double availableWidth = ResolveAvailableContentWidthDips(documentSnapshot, tableNode);
        double[] resolvedDips = ResolveExplicitColumnWidths(columns, availableWidth);
        // Each width is truncated to twips separately before summing, so the table can end a few
        // twips short of the resolved total.
        for (int i = 0; i < visibleColumns; i++)
        {
            int columnWidth = ConvertDipsToTwips(resolvedDips[i]);
            cumulativeWidth += columnWidth;
            edges[i] = cumulativeWidth;
        }

        if (visibleColumns < columnCount)
        {
            int remainingColumns = columnCount - visibleColumns;
            // Columns beyond the declared widths default to 96 DIPs, 1440 twips.
            int defaultWidth = ConvertDipsToTwips(96);
            // A grid of five columns with three declared widths adds two 1440-twip columns after
            // the third edge.
            for (int i = 0; i < remainingColumns; i++)
            {
                cumulativeWidth += defaultWidth;
                edges[visibleColumns + i] = cumulativeWidth;
            }
        }

        return edges;
    }

    /// <summary>
    /// Canonical output only: records column units in an ignorable group when any column is not a
    /// fixed pixel width, so star and auto columns survive a round trip.
    /// </summary>
    private void WriteTableColumnsMetadata(SnapshotNode tableNode, TableSnapshotNode? tableSnapshot)
    {
        if (!_options.IsCanonical)
        {
            return;
        }

        // A stored column string is written verbatim, taking precedence over anything worked out
        // from column widths.
        if (tableNode.FormatMetadata is TableFormatMetadata metadata &&
            !string.IsNullOrWhiteSpace(metadata.CanonicalColumns))
        {
            _writer.Write("{\\*\\acdtblcols ");
            _writer.Write(metadata.CanonicalColumns);
            _writer.Write("}");
            return;
        }

        // Metadata widths come first here, the opposite of ResolveTableColumnEdges, which prefers
        // formatting columns.
        TableColumnWidth[] columns = (tableNode.FormatMetadata as TableFormatMetadata)?.ColumnWidths is { Length: > 0 } cachedWidths
            ? cachedWidths
            : tableSnapshot?.TableFormatting.Columns ?? [];
        if (columns.Length == 0)
        {
            return;
        }

        bool hasNonUniformUnits = false;
        for (int i = 0; i < columns.Length; i++)
        {
            if (columns[i].UnitType != GridUnitType.Pixel)
            {
                hasNonUniformUnits = true;
                break;
            }
        }

        // When every column is in pixels, no group is written, since the \cellx edges already
        // carry those widths.
        if (!hasNonUniformUnits)
        {
            return;
        }

        // For a 120 pixel column and a 2* column this writes {\*\acdtblcols px:120;star:2;}.
        _writer.Write("{\\*\\acdtblcols ");
        for (int i = 0; i < columns.Length; i++)
        {
            if (i > 0)
            {
                _writer.Write(';');
            }

            _writer.Write(columns[i].UnitType switch
            {
                GridUnitType.Auto => "auto",
                GridUnitType.Star => "star",
                _ => "px"
            });
            _writer.Write(':');
            // Invariant "R" formatting keeps the value round-trippable and the decimal separator
            // independent of the current culture.
            _writer.Write(columns[i].Value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        _writer.Write(";}");
    }

    private void WriteTableMarginMetadata(TableSnapshotNode? tableSnapshot)
    {
        if (!_options.IsCanonical)
        {
            return;
        }

        if (tableSnapshot is null || tableSnapshot.BlockFormatting.Margin is not { } margin)
        {
            return;
        }

        // The left margin is not recorded here because each row writes it as \trleft.
        int top = ConvertDipsToTwips(margin.Top);
        int right = ConvertDipsToTwips(margin.Right);
        int bottom = ConvertDipsToTwips(margin.Bottom);
        // Margins that all truncate to zero write no group.
        if (top == 0 && right == 0 && bottom == 0)
        {
            return;
        }

        _writer.Write("{\\*\\acdtblmargin t:");
        _writer.Write(top);
        _writer.Write(";r:");
        _writer.Write(right);
        _writer.Write(";b:");
        _writer.Write(bottom);
        _writer.Write(";}");
    }

    /// <summary>
    /// Uses the measured width only when it is above one DIP; otherwise the page-based fallback.
    /// </summary>
    private double ResolveAvailableContentWidthDips(DocumentSnapshot documentSnapshot, SnapshotNode tableNode)
    {
        // Before BuildCellWidthMap has run, or for a table it did not reach, the page-based
        // fallback is used.
        if (_availableWidthByNode is not null &&
            _availableWidthByNode.TryGetValue(tableNode, out double measuredWidth) &&
            measuredWidth > 1.0)
        {
            return measuredWidth;
        }

        return ResolveFallbackContentWidthDips(documentSnapshot);
    }

    /// <summary>
    /// Content width from page width minus left and right padding; unfixed widths are capped at the
    /// default page width, so 1000 DIPs with 96 DIP padding each side gives about 601.7.
    /// </summary>
    private static double ResolveFallbackContentWidthDips(DocumentSnapshot documentSnapshot)
    {
        if (documentSnapshot.DocumentFormatting.PageWidth is { } pageWidth &&
            double.IsFinite(pageWidth) &&
            pageWidth > 1)
        {
            double normalized = pageWidth;
            if (!documentSnapshot.DocumentFormatting.IsPageWidthFixed)
            {
                // A width that is not fixed is capped at the default page width.
                normalized = Math.Min(normalized, DefaultPageWidthDips);
            }

            if (documentSnapshot.DocumentFormatting.PagePadding is { } padding)
            {
                double adjusted = normalized - padding.Left - padding.Right;
                if (adjusted > 1.0)
                {
                    return adjusted;
                }
            }

            // An unfixed width with no padding, or with padding that leaves one DIP or less, gives
            // the legacy content width rather than the capped page width.
            return documentSnapshot.DocumentFormatting.IsPageWidthFixed
                ? normalized
                : LegacyContentWidthDips;
        }

        // With no usable page width, the default page width minus the document padding is tried
        // next.
        if (documentSnapshot.DocumentFormatting.PagePadding is { } fallbackPadding)
        {
            double fromPage = DefaultPageWidthDips - fallbackPadding.Left - fallbackPadding.Right;
            if (fromPage > 1.0)
            {
                return fromPage;
            }
        }

        return LegacyContentWidthDips;
    }

    /// <summary>
    /// Measures the body and every header or footer band against the same fallback width; it runs
    /// before content, so row writers can look widths up.
    /// </summary>
    private void BuildCellWidthMap(DocumentSnapshot documentSnapshot)
    {
        // A fresh map for each document, so widths from an earlier document are never reused.
        _availableWidthByNode = new Dictionary<SnapshotNode, double>();
        double fallbackContentWidth = ResolveFallbackContentWidthDips(documentSnapshot);
        BuildTableWidthMapRecursive(documentSnapshot.Root, fallbackContentWidth);

        foreach (PageBandSnapshot pageBand in documentSnapshot.PageBands)
        {
            BuildTableWidthMapRecursive(pageBand.Content.Root, fallbackContentWidth);
        }
    }

    /// <summary>
    /// Passes the remaining width down the tree, taking off each container's margins, padding and
    /// indents, plus 48 DIPs per list, and never below one DIP.
    /// </summary>
    private void BuildTableWidthMapRecursive(SnapshotNode node, double attemptedContentWidth)
    {
        // The node's own offset is taken before the table check, so a table's margins narrow its
        // own width. At 600 DIPs, a table with a 20 DIP left margin is stored as 580.
        double outgoingWidth = Math.Max(1.0, attemptedContentWidth - GetContainerOffset(node));
        if (node.Kind == TextDocumentNodeKind.List)
        {
            outgoingWidth = Math.Max(1.0, outgoingWidth - 48.0);
        }

        if (node.Kind == TextDocumentNodeKind.Table)
        {
            _availableWidthByNode![node] = outgoingWidth;
        }

        // Every child is visited, table cells included, so a nested table gets the outer table's
        // width less its own offsets, not a column's width.
        for (int idx = 0; idx < node.Children.Count; idx++)
        {
            BuildTableWidthMapRecursive(
                node.Children[idx],
                outgoingWidth);
        }
    }

    private static double GetContainerOffset(SnapshotNode node)
    {
        if (node is not BlockSnapshotNode block)
        {
            return 0;
        }

        double offset = 0;
        // Negative margins and padding are ignored rather than widening the content.
        if (block.BlockFormatting.Margin is { } margin)
        {
            if (margin.Left > 0)
            {
                offset += margin.Left;
            }

            if (margin.Right > 0)
            {
                offset += margin.Right;
            }
        }

        if (block.BlockFormatting.Padding is { } padding)
        {
            if (padding.Left > 0)
            {
                offset += padding.Left;
            }

            if (padding.Right > 0)
            {
                offset += padding.Right;
            }
        }

        if (node.FormatMetadata is BlockMetadata metadata)
        {
            // An indent of 720 twips adds 48 DIPs.
            if (metadata.LeftIndentTwips is int indentLeft && indentLeft > 0)
            {
                // Metadata indents are twips and are converted back to DIPs.
                offset += indentLeft / TwipsPerDip;
            }

            if (metadata.RightIndentTwips is int indentRight && indentRight > 0)
            {
                offset += indentRight / TwipsPerDip;
            }
        }

        return offset;
    }

    /// <summary>
    /// Pixel columns keep their width. Remaining width is shared out with each auto column counting
    /// as one star: 600 left with one auto and a 2* column gives 200 and 400.
    /// </summary>
    private static double[] ResolveExplicitColumnWidths(TableColumnWidth[]? columns, double availableWidth)
    {
        double[] result = new double[columns?.Length ?? 0];
        if (columns is null || columns.Length == 0)
        {
            return result;
        }

        double fixedWidth = 0.0;
        double starWeight = 0.0;
        int autoCount = 0;
        for (int i = 0; i < columns.Length; i++)
        {
            TableColumnWidth column = columns[i];
            switch (column.UnitType)
            {
                case GridUnitType.Pixel:
                    // Pixel columns are at least one DIP wide, and their sum is subtracted before
                    // other columns share the rest.
                    result[i] = Math.Max(1.0, column.Value);
                    fixedWidth += result[i];
                    break;

                case GridUnitType.Star:
                    // Star weights below 1 count as 1, so a 0* column is sized like 1*.
                    starWeight += Math.Max(1.0, column.Value);
                    break;

                default:
                    autoCount++;
                    break;
            }
        }

        // Pixel columns that exceed the available width still leave 1 DIP for the remaining
        // columns to share.
        double remaining = Math.Max(1.0, availableWidth - fixedWidth);
        if (starWeight > 0.0)
        {
            double autoWidth = 0.0;
            if (autoCount > 0)
            {
                // Auto columns are not rounded, while star columns below are.
                autoWidth = Math.Max(1.0, remaining / (autoCount + starWeight));
                remaining -= autoWidth * autoCount;
            }

            // After the auto columns take their shares, the stars split what is left by weight.
            double starSlice = remaining / starWeight;
            for (int i = 0; i < columns.Length; i++)
            {
                TableColumnWidth column = columns[i];
                if (column.UnitType == GridUnitType.Star)
                {
                    result[i] = Math.Max(1.0, Math.Round(starSlice * Math.Max(1.0, column.Value)));
                }
                else if (column.UnitType == GridUnitType.Auto)
                {
                    result[i] = autoWidth > 0.0 ? autoWidth : Math.Max(1.0, Math.Round(remaining / Math.Max(1, autoCount)));
                }
            }
        }
        else if (autoCount > 0)
        {
            // With no star columns, the auto columns split the remainder equally, unrounded.
            double autoWidth = Math.Max(1.0, remaining / autoCount);
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].UnitType == GridUnitType.Auto)
                {
                    result[i] = autoWidth;
                }
            }
        }

        // Any result still at zero or below becomes 1.
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] <= 0.0)
            {
                result[i] = 1.0;
            }
        }

        return result;
    }

    /// <summary>
    /// Splits the available width evenly; integer division drops the remainder, so the last edge
    /// can fall slightly short of the full width.
    /// </summary>
    private int[] ResolveEvenTableColumnEdges(DocumentSnapshot documentSnapshot, SnapshotNode tableNode, int columnCount)
    {
        // At 601.7 DIPs the table is 9025 twips. Three columns get 3008 each, with edges 3008,
        // 6016 and 9024.
        int tableWidth = ConvertDipsToTwips(ResolveAvailableContentWidthDips(documentSnapshot, tableNode));
        // Each column is at least one twip wide, and a column count of zero or less is treated as
        // one when dividing.
        int perColumnWidth = Math.Max(1, tableWidth / Math.Max(1, columnCount));
        var edges = new int[columnCount];
        for (int i = 0; i < columnCount; i++)
        {
            edges[i] = perColumnWidth * (i + 1);
        }

        return edges;
    }
}
