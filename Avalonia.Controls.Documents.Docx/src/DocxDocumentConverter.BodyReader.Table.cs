/*
 * Reads a table into the snapshot builder. Table margins, outer and inside borders, grid columns
 * and format metadata are set first; rows and cells follow, with merged cells resolved before any
 * row is read. Table-style formatting comes from a registry built once per converter, where unset
 * values are inherited along basedOn chains. Direct borders win per side unless they are only the
 * default single/auto set. The active style and merge map live in fields that ReadTable saves and
 * restores, so a nested table leaves its parent's state intact. Cell margins travel as twips
 * arrays ordered top, left, bottom, right for metadata.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Controls.Documents.TextModel.Formatting;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Thickness = Avalonia.Thickness;

/// <summary>
/// Table handling of <see cref="DocxDocumentConverter"/>: table-level
/// margins, borders, grid and metadata, vertical/horizontal cell merges,
/// rows and cells, and the table-style registry.
/// </summary>
internal sealed partial class DocxDocumentConverter
{
    private void ReadTable(Table table)
    {
        // StartTable comes first so that every table-level setter below applies to this table;
        // EndTable closes it after the rows.
        _builder.StartTable();
        var tableProperties = table.GetFirstChild<TableProperties>();
        var directStyleId = tableProperties?.TableStyle?.Val?.Value;
        var styleId = directStyleId;
        // A table without its own style reference uses the document's default table style.
        // EnsureTableStyles must run first, because it is what records _defaultTableStyleId.
        if (string.IsNullOrWhiteSpace(styleId))
        {
            EnsureTableStyles();
            styleId = _defaultTableStyleId;
        }

        // The return value is ignored. When no style is found, styleFormatting stays default apart
        // from anything inherited from parent styles, so later fallbacks to the style contribute
        // nothing.
        TryResolveTableStyle(styleId, out var styleFormatting);

        var blockFormatting = default(BlockFormatting);
        var hasBlockFormatting = false;
        // Table margins come only from the converter's extension attributes, not from standard
        // table properties. Each attribute holds a whole number of twips.
        var marginTop = ReadTableMarginAttribute(tableProperties, TableMarginTopTwipsAttribute);
        var marginLeft = ReadTableMarginAttribute(tableProperties, TableMarginLeftTwipsAttribute);
        var marginRight = ReadTableMarginAttribute(tableProperties, TableMarginRightTwipsAttribute);
        var marginBottom = ReadTableMarginAttribute(tableProperties, TableMarginBottomTwipsAttribute);
        // Indentation alone also creates a margin. Example: a tblInd of 720 twips with no margin
        // attributes gives a margin whose left side is 720 twips converted and whose other three
        // sides are zero.
        if (marginTop.HasValue || marginLeft.HasValue || marginRight.HasValue || marginBottom.HasValue ||
            tableProperties?.TableIndentation?.Width?.Value > 0)
        {
            // The left margin falls back to the table indentation.
            var leftTwips = marginLeft ?? tableProperties?.TableIndentation?.Width?.Value ?? 0;
            blockFormatting.Margin = new Thickness(
                DocxFormatConverter.TwipsToPoints(leftTwips),
                DocxFormatConverter.TwipsToPoints(marginTop.GetValueOrDefault()),
                DocxFormatConverter.TwipsToPoints(marginRight.GetValueOrDefault()),
                DocxFormatConverter.TwipsToPoints(marginBottom.GetValueOrDefault()));
            hasBlockFormatting = true;
        }

        // Outer borders are set only when at least one side ends up wider than zero. The brush can
        // still be null when no border carries a colour.
        if (TryResolveTableBorders(tableProperties?.TableBorders, in styleFormatting, out var borderThickness, out var borderBrushArgb))
        {
            blockFormatting.BorderThickness = borderThickness;
            blockFormatting.BorderBrushArgb = borderBrushArgb;
            hasBlockFormatting = true;
        }

        if (hasBlockFormatting)
        {
            _builder.SetTableBlockFormatting(blockFormatting);
        }

        // A direct tblCellMar wins. The style's default cell margins are used only when the table
        // has none, and they are converted back to a Thickness so rows receive the same kind of
        // value either way.
        var cellMargins = ReadTableCellMargins(tableProperties);
        var cellMarginTwips = ToMarginTwips(cellMargins);
        if (!cellMargins.HasValue && styleFormatting.DefaultCellMarginTwips is not null)
        {
            cellMarginTwips = styleFormatting.DefaultCellMarginTwips;
            cellMargins = FromMarginTwips(cellMarginTwips);
        }

        // Grid columns whose width is missing or is not an integer are skipped, so
        // columnWidths.Count can be smaller than the number of gridCol elements. That count is
        // what ReadColumnDefinitions checks its tokens against.
        var tableGrid = table.GetFirstChild<TableGrid>();
        int[]? gridColumnTwips = null;
        if (tableGrid is not null)
        {
            var columnWidths = new List<double>();
            var columnTwips = new List<int>();
            foreach (var gridColumn in tableGrid.Elements<GridColumn>())
            {
                if (gridColumn.Width is not null && int.TryParse(gridColumn.Width.Value, out var twips))
                {
                    columnWidths.Add(DocxFormatConverter.TwipsToPoints(twips));
                    columnTwips.Add(twips);
                }
            }

            // Valid column definitions from the extension attribute replace the plain grid widths.
            // Otherwise the converted grid widths are used, and a grid with no usable widths sets
            // no columns.
            var columnDefinitions = ReadColumnDefinitions(tableProperties, columnWidths.Count);
            if (columnDefinitions is not null)
            {
                _builder.ApplyTableColumns(columnDefinitions);
            }
            else if (columnWidths.Count > 0)
            {
                _builder.SetTableColumns(columnWidths);
            }

            if (columnTwips.Count > 0)
            {
                gridColumnTwips = columnTwips.ToArray();
            }
        }

        // The metadata records the table's own style id, not the default style chosen above, so a
        // table without a style reference is recorded without one.
        if (TryCreateTableFormatMetadata(tableProperties, directStyleId, gridColumnTwips, cellMarginTwips, out var metadata))
        {
            _builder.SetTableFormatMetadata(metadata);
        }

        // The builder takes a single interior width, so the wider of the horizontal and vertical
        // inside borders is used for both.
        var interiorBorders = ResolveInteriorBorders(tableProperties?.TableBorders, in styleFormatting);
        if (interiorBorders.HasAny)
        {
            var interiorWidth = Math.Max(interiorBorders.InsideHorizontalWidth, interiorBorders.InsideVerticalWidth);
            _builder.SetTableInteriorBorders(interiorWidth, interiorBorders.ColorArgb);
        }

        // A cell can hold a nested table, which re-enters ReadTable and overwrites these fields.
        // Saving them and restoring them in finally puts the parent's style and merge map back
        // after the nested table, even when cancellation throws.
        var previousTableStyleId = _activeTableStyleId;
        var previousTableMerges = _activeTableMerges;
        _activeTableStyleId = styleId;
        // Merges are resolved for the whole table before any row is read, because a restart cell's
        // row span depends on the rows below it.
        _activeTableMerges = CollectTableMerges(table);
        try
        {
            foreach (var row in EnumerateBodyElementsSkippingSdt(table).OfType<TableRow>())
            {
                ReadTableRow(row, cellMargins);
            }
        }
        finally
        {
            _activeTableStyleId = previousTableStyleId;
            _activeTableMerges = previousTableMerges;
        }

        _builder.EndTable();
    }

    /// <summary>
    /// Resolves column spans (<c>w:gridSpan</c>) and row spans
    /// (<c>w:vMerge</c>) per cell. Continuation cells of a vertical merge
    /// extend the span of the cell that restarted the merge in the same
    /// grid column and are recorded as covered.
    /// </summary>
    private static TableMergeInfo CollectTableMerges(Table table)
    {
        // openMerges maps a grid column to the restart cell whose vertical merge is still open in
        // that column. Example: row 1 has cell A with vMerge restart in column 0, row 2 has cell B
        // with a bare vMerge in column 0, and row 3 has cell C with no vMerge. A is recorded as
        // (1, 1), B raises it to (1, 2) and is marked covered, and C closes the merge in column 0.
        var merges = new TableMergeInfo();
        var openMerges = new Dictionary<int, TableCell>();
        foreach (var row in EnumerateBodyElementsSkippingSdt(table).OfType<TableRow>())
        {
            var column = 0;
            foreach (var cell in EnumerateBodyElementsSkippingSdt(row).OfType<TableCell>())
            {
                var cellProperties = cell.TableCellProperties;
                // A gridSpan below 1 is clamped to 1, so the column counter always advances.
                var gridSpan = cellProperties?.GridSpan?.Val?.Value ?? 1;
                if (gridSpan < 1)
                {
                    gridSpan = 1;
                }

                var verticalMerge = cellProperties?.VerticalMerge;
                var mergeValue = verticalMerge?.Val?.InnerText;
                // A vMerge with no val, or with any val other than "restart", continues the merge
                // from the row above. Only the exact lowercase "restart" opens a new merge.
                var continuesMerge = verticalMerge is not null && !string.Equals(mergeValue, "restart", StringComparison.Ordinal);
                var restartsMerge = verticalMerge is not null && string.Equals(mergeValue, "restart", StringComparison.Ordinal);
                if (continuesMerge)
                {
                    // A continuation cell is marked covered, and so never emitted, even when its
                    // column has no open merge or its origin has no recorded span. The origin
                    // keeps its own column span even if the continuation cell spans a different
                    // number of columns.
                    if (openMerges.TryGetValue(column, out var origin) && merges.Spans.TryGetValue(origin, out var span))
                    {
                        merges.Spans[origin] = (span.ColumnSpan, span.RowSpan + 1);
                    }

                    merges.CoveredCells.Add(cell);
                }
                else
                {
                    // Every non-continuation cell closes any merge open in the columns it spans.
                    // Only a restart cell opens a new one, keyed by its first column.
                    merges.Spans[cell] = (gridSpan, 1);
                    for (var spannedColumn = column; spannedColumn < column + gridSpan; spannedColumn++)
                    {
                        openMerges.Remove(spannedColumn);
                    }

                    if (restartsMerge)
                    {
                        openMerges[column] = cell;
                    }
                }

                // Continuation cells also advance the column by their own gridSpan, so later cells
                // in the row land in the right grid column.
                column += gridSpan;
            }
        }

        return merges;
    }

    private void ReadTableRow(TableRow row, Thickness? defaultCellMargins)
    {
        // Rows and cells each check cancellation, so a large table can be abandoned between rows
        // and between cells.
        ThrowIfCancellationRequested();
        _builder.StartTableRow();
        // The row background comes only from the converter's extension attribute and is applied as
        // the row's text element background.
        var backgroundArgb = ReadRowBackgroundArgb(row);
        if (backgroundArgb.HasValue)
        {
            _builder.SetTableRowTextElementFormatting(new TextElementFormatting { BackgroundArgb = backgroundArgb.Value });
        }

        var rowHeight = row.GetFirstChild<TableRowProperties>()?.GetFirstChild<TableRowHeight>();
        // A row height is converted and applied only when it is positive.
        if (rowHeight?.Val is not null)
        {
            var height = DocxFormatConverter.TwipsToPoints((int)rowHeight.Val.Value);
            if (height > 0d)
            {
                _builder.SetTableRowHeight(height);
            }
        }

        foreach (var cell in EnumerateBodyElementsSkippingSdt(row).OfType<TableCell>())
        {
            // Cells covered by a vertical merge produce no builder cell; the origin cell's row
            // span stands in for them. Without a merge map, every cell is read.
            if (!(_activeTableMerges?.CoveredCells.Contains(cell) ?? false))
            {
                ReadTableCell(cell, defaultCellMargins);
            }
        }

        _builder.EndTableRow();
    }

    private void ReadTableCell(TableCell cell, Thickness? defaultCellMargins)
    {
        ThrowIfCancellationRequested();
        _builder.StartTableCell();
        // Any list still open in the builder is closed, so a list never crosses a cell boundary.
        // The close at the end of the cell does the same for the next cell.
        CloseActiveList();
        var cellProperties = cell.TableCellProperties;
        if (cellProperties is not null)
        {
            // The shading fill is parsed as a hex colour; a value the parser rejects sets no
            // background.
            if (cellProperties.Shading?.Fill is not null)
            {
                var background = DocxFormatConverter.ParseHexColor(cellProperties.Shading.Fill.Value);
                if (background.HasValue)
                {
                    _builder.SetTableCellBackground(background.Value);
                }
            }

            if (cellProperties.TableCellBorders is not null)
            {
                var borders = cellProperties.TableCellBorders;
                var top = GetOptionalBorderWidth(borders.TopBorder);
                var left = GetOptionalBorderWidth(borders.LeftBorder);
                var bottom = GetOptionalBorderWidth(borders.BottomBorder);
                var right = GetOptionalBorderWidth(borders.RightBorder);
                // Cell borders are set only when some side is visible. The brush is the colour of
                // the first visible side, in top, left, bottom, right order.
                if (top > 0d || left > 0d || bottom > 0d || right > 0d)
                {
                    var borderBrushArgb = GetVisibleBorderColor(borders.TopBorder)
                        ?? GetVisibleBorderColor(borders.LeftBorder)
                        ?? GetVisibleBorderColor(borders.BottomBorder)
                        ?? GetVisibleBorderColor(borders.RightBorder);
                    _builder.SetTableCellBorders(new Thickness(left, top, right, bottom), borderBrushArgb, null);
                }
            }
        }

        // The cell's own tcMar wins over the table default. The margins go through a second
        // SetTableCellBorders call whose only non-null argument is the margins.
        var cellMargins = ReadCellMargins(cellProperties) ?? defaultCellMargins;
        if (cellMargins.HasValue)
        {
            _builder.SetTableCellBorders(null, null, cellMargins);
        }

        if (_activeTableMerges is not null && _activeTableMerges.Spans.TryGetValue(cell, out var span))
        {
            // Spans of 1 by 1 are not sent, so the builder only receives real merges.
            if (span.ColumnSpan > 1 || span.RowSpan > 1)
            {
                _builder.SetTableCellSpan(span.ColumnSpan, span.RowSpan);
            }
        }

        var verticalAlignment = cellProperties?.TableCellVerticalAlignment?.Val;
        if (verticalAlignment is not null)
        {
            // Only center and bottom alignments are applied; top and any other value leave the
            // builder's default.
            if (verticalAlignment.Value == TableVerticalAlignmentValues.Center)
            {
                _builder.SetTableCellVerticalAlignment(Avalonia.Layout.VerticalAlignment.Center);
            }
            else if (verticalAlignment.Value == TableVerticalAlignmentValues.Bottom)
            {
                _builder.SetTableCellVerticalAlignment(Avalonia.Layout.VerticalAlignment.Bottom);
            }
        }

        // Only paragraphs and nested tables are read from a cell; cell properties and other
        // children produce nothing. A nested table closes the active list first, just as a table
        // in the body does.
        foreach (var element in EnumerateBodyElementsSkippingSdt(cell))
        {
            switch (element)
            {
                case Paragraph paragraph:
                    ReadParagraph(paragraph);
                    break;

                case Table nestedTable:
                    CloseActiveList();
                    ReadTable(nestedTable);
                    break;
            }
        }

        CloseActiveList();
        _builder.EndTableCell();
    }

    private bool TryCreateTableFormatMetadata(
        TableProperties? tableProperties,
        string? styleId,
        int[]? gridColumnTwips,
        int[]? cellMarginTwips,
        out AddTitlePage? metadata)
    {
        metadata = null;
        int? tableWidth = null;
        string? tableWidthType = null;
        // The width and its type are read independently, so a width type is kept even when the w
        // value is missing or is not an integer.
        if (tableProperties?.TableWidth is not null)
        {
            if (tableProperties.TableWidth.Width is not null && int.TryParse(tableProperties.TableWidth.Width.Value, out var width))
            {
                tableWidth = width;
            }

            var widthType = tableProperties.TableWidth.Type;
            tableWidthType = widthType is null ? null : widthType.Value.ToString()?.ToLowerInvariant();
        }

        string? tableLayout = null;
        var layoutType = tableProperties?.TableLayout?.Type?.Value;
        // Only fixed and autofit layouts are recorded, as lowercase strings; any other value
        // leaves the layout null.
        if (layoutType == TableLayoutValues.Fixed)
        {
            tableLayout = "fixed";
        }
        else if (layoutType == TableLayoutValues.Autofit)
        {
            tableLayout = "autofit";
        }

        int? cellSpacing = null;
        if (tableProperties?.TableCellSpacing?.Width is not null && int.TryParse(tableProperties.TableCellSpacing.Width.Value, out var spacing))
        {
            cellSpacing = spacing;
        }

        // Cell margins count only as a full four-entry array, which is what ToMarginTwips
        // produces. When no value is present, no metadata object is created and false is returned.
        var hasValues =
            !string.IsNullOrWhiteSpace(styleId) ||
            tableWidth.HasValue ||
            !string.IsNullOrWhiteSpace(tableWidthType) ||
            !string.IsNullOrWhiteSpace(tableLayout) ||
            gridColumnTwips is { Length: > 0 } ||
            cellSpacing.HasValue ||
            cellMarginTwips is { Length: 4 };
        if (!hasValues)
        {
            return false;
        }

        metadata = new AddTitlePage
        {
            StyleId = styleId,
            TableWidth = tableWidth,
            TableWidthType = tableWidthType,
            TableLayout = tableLayout,
            GridColumnTwips = gridColumnTwips,
            CellSpacing = cellSpacing,
            CellMarginTwips = cellMarginTwips,
        };
        return true;
    }

    private static Thickness? ReadTableCellMargins(TableProperties? tableProperties)
    {
        if (tableProperties is null)
        {
            return null;
        }

        // The margin container is found by local name, so any child named tblCellMar is used
        // whatever its namespace.
        var margins = FindChildByLocalName(tableProperties, "tblCellMar");
        if (margins is null)
        {
            return null;
        }

        return ParseMarginElement(margins);
    }

    private static Thickness? ReadCellMargins(TableCellProperties? cellProperties)
    {
        if (cellProperties is null)
        {
            return null;
        }

        // The same lookup is done for the cell-level tcMar. The result is null when the cell has
        // no properties or no margin element.
        var margins = FindChildByLocalName(cellProperties, "tcMar");
        if (margins is null)
        {
            return null;
        }

        return ParseMarginElement(margins);
    }

    private static OpenXmlElement? FindChildByLocalName(OpenXmlElement element, string localName)
    {
        // Returns the first child whose local name matches exactly, ignoring namespace, or null
        // when none matches.
        for (var i = 0; i < element.ChildElements.Count; i++)
        {
            var child = element.ChildElements[i];
            if (string.Equals(child.LocalName, localName, StringComparison.Ordinal))
            {
                return child;
            }
        }

        return null;
    }

    private static Thickness? ParseMarginElement(OpenXmlElement element)
    {
        var top = ReadMarginSide(element, "top");
        // Left falls back to start and right falls back to end, so both the physical and the
        // logical side names are read. Absent sides become zero, and null is returned only when
        // all four are absent.
        var left = ReadMarginSide(element, "left") ?? ReadMarginSide(element, "start");
        var right = ReadMarginSide(element, "right") ?? ReadMarginSide(element, "end");
        var bottom = ReadMarginSide(element, "bottom");
        if (!(top.HasValue || left.HasValue || right.HasValue || bottom.HasValue))
        {
            return null;
        }

        return new Thickness(
            DocxFormatConverter.TwipsToPoints(left.GetValueOrDefault()),
            DocxFormatConverter.TwipsToPoints(top.GetValueOrDefault()),
            DocxFormatConverter.TwipsToPoints(right.GetValueOrDefault()),
            DocxFormatConverter.TwipsToPoints(bottom.GetValueOrDefault()));
    }

    /// <summary>
    /// Margins in twips, ordered top, left, bottom, right.
    /// </summary>
    private static int[]? ToMarginTwips(Thickness? margins)
    {
        if (!margins.HasValue)
        {
            return null;
        }

        var value = margins.Value;
        // The order top, left, bottom, right is the one FromMarginTwips reads back. Example: a
        // Thickness with left 5, top 2, right 5 and bottom 2 gives { ToTwips(2), ToTwips(5),
        // ToTwips(2), ToTwips(5) }.
        return new[]
        {
            DocxFormatConverter.ToTwips(value.Top),
            DocxFormatConverter.ToTwips(value.Left),
            DocxFormatConverter.ToTwips(value.Bottom),
            DocxFormatConverter.ToTwips(value.Right),
        };
    }

    private static Thickness? FromMarginTwips(int[]? twips)
    {
        if (twips is null || twips.Length < 4)
        {
            return null;
        }

        // This reverses ToMarginTwips: index 1 is left, 0 is top, 3 is right and 2 is bottom.
        // Arrays shorter than four entries give null.
        return new Thickness(
            DocxFormatConverter.TwipsToPoints(twips[1]),
            DocxFormatConverter.TwipsToPoints(twips[0]),
            DocxFormatConverter.TwipsToPoints(twips[3]),
            DocxFormatConverter.TwipsToPoints(twips[2]));
    }

    /// <summary>
    /// Reads one margin side in twips; widths of any unit other than
    /// <c>dxa</c> are ignored.
    /// </summary>
    private static int? ReadMarginSide(OpenXmlElement element, string side)
    {
        // The first matching side decides the unit. Any non-empty type other than dxa makes the
        // side null, and a missing type counts as dxa.
        for (var i = 0; i < element.ChildElements.Count; i++)
        {
            var child = element.ChildElements[i];
            if (!string.Equals(child.LocalName, side, StringComparison.Ordinal))
            {
                continue;
            }

            var type = GetAttributeValue(child, "type");
            if (!string.IsNullOrEmpty(type) && !string.Equals(type, "dxa", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // The w attribute is tried first, then the width attribute. If neither parses, the
            // loop moves on to any later child with the same name.
            var width = GetAttributeValue(child, "w");
            if (!string.IsNullOrEmpty(width) && int.TryParse(width, out var value))
            {
                return value;
            }

            var legacyWidth = GetAttributeValue(child, "width");
            if (!string.IsNullOrEmpty(legacyWidth) && int.TryParse(legacyWidth, out value))
            {
                return value;
            }
        }

        return null;
    }

    private bool TryResolveTableStyle(string? styleId, out TableStyleFormatting formatting)
    {
        formatting = default;
        // A blank id gives default formatting and false without loading the registry.
        if (string.IsNullOrWhiteSpace(styleId))
        {
            return false;
        }

        EnsureTableStyles();
        if (_tableStyles is null)
        {
            return false;
        }

        var found = _tableStyles.TryGetValue(styleId, out formatting);
        // The non-short-circuiting | makes inheritance run even when the style itself is found. A
        // style id with no tblPr has no registry entry but is still in the parent map, so it can
        // return true purely from what its basedOn chain supplies.
        return InheritTableStyleFormatting(styleId, ref formatting) | found;
    }

    /// <summary>
    /// Fills cell margins, outer borders and inside borders that the style
    /// leaves unset from its <c>w:basedOn</c> chain.
    /// </summary>
    private bool InheritTableStyleFormatting(string styleId, ref TableStyleFormatting formatting)
    {
        if (_tableStyleParents is null || _tableStyles is null)
        {
            return false;
        }

        var inherited = false;
        // visited starts with the style itself, so a basedOn cycle, including a style based on
        // itself, stops the walk instead of looping forever.
        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { styleId };
        var parentId = _tableStyleParents.TryGetValue(styleId, out var basedOn) ? basedOn : null;
        while (!string.IsNullOrWhiteSpace(parentId) && visited.Add(parentId))
        {
            // Each group of values is taken from the nearest ancestor that has it, and only while
            // it is still unset, so a closer style's values are never overwritten. Example: A is
            // based on B, which is based on C; A has outer borders, B has cell margins and C has
            // inside borders, so A ends up with all three. A parent with no registry entry
            // contributes nothing, and the walk continues through its own basedOn.
            if (_tableStyles.TryGetValue(parentId, out var parent))
            {
                if (formatting.DefaultCellMarginTwips is null && parent.DefaultCellMarginTwips is not null)
                {
                    formatting = formatting with { DefaultCellMarginTwips = parent.DefaultCellMarginTwips };
                    inherited = true;
                }

                if (!formatting.HasBorders && parent.HasBorders)
                {
                    formatting = formatting with
                    {
                        HasBorders = true,
                        BorderThickness = parent.BorderThickness,
                        BorderBrushArgb = parent.BorderBrushArgb,
                    };
                    inherited = true;
                }

                // Inside borders count as unset only when both widths are zero or less. They are
                // then copied as one group: both widths and the colour together.
                if (formatting.InsideHorizontalWidth <= 0d && formatting.InsideVerticalWidth <= 0d &&
                    (parent.InsideHorizontalWidth > 0d || parent.InsideVerticalWidth > 0d))
                {
                    formatting = formatting with
                    {
                        InsideHorizontalWidth = parent.InsideHorizontalWidth,
                        InsideVerticalWidth = parent.InsideVerticalWidth,
                        InsideBorderArgb = parent.InsideBorderArgb,
                    };
                    inherited = true;
                }
            }

            parentId = _tableStyleParents.TryGetValue(parentId, out var next) ? next : null;
        }

        return inherited;
    }

    private void EnsureTableStyles()
    {
        // The registry is built once per converter. Both dictionaries are created before the
        // styles part is checked, so a document without styles still gets empty maps and is not
        // scanned again.
        if (_tableStyles is not null)
        {
            return;
        }

        _tableStyles = new Dictionary<string, TableStyleFormatting>(StringComparer.OrdinalIgnoreCase);
        _tableStyleParents = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
        var styles = _document.MainDocumentPart?.StyleDefinitionsPart?.Styles;
        if (styles is null)
        {
            return;
        }

        foreach (var style in styles.Elements<Style>())
        {
            // Only table-type styles that have an id are registered.
            if (style.Type?.Value != StyleValues.Table)
            {
                continue;
            }

            var styleId = style.StyleId?.Value;
            if (string.IsNullOrWhiteSpace(styleId))
            {
                continue;
            }

            // The parent link is recorded before the tblPr check, so styles without table
            // properties still take part in basedOn chains.
            _tableStyleParents[styleId] = style.BasedOn?.Val?.Value;
            var tableProperties = FindChildByLocalName(style, "tblPr");
            if (tableProperties is null)
            {
                // A default style with no tblPr still becomes the default id, so tables without a
                // style reference resolve to it and pick up only inherited values. If several
                // table styles are marked default, the last one read wins.
                if (style.Default?.Value ?? false)
                {
                    _defaultTableStyleId = styleId;
                }

                continue;
            }

            Thickness? borderThickness = null;
            uint? borderBrushArgb = null;
            var hasBorders = false;
            var borders = FindChildByLocalName(tableProperties, "tblBorders");
            // Style borders pass allowDefaultAuto as true, so a style whose four outer borders are
            // the plain default single/auto set still counts as having borders.
            if (TryParseBorderElement(borders, out var parsedThickness, out var parsedBrushArgb, true))
            {
                borderThickness = parsedThickness;
                borderBrushArgb = parsedBrushArgb;
                hasBorders = true;
            }

            var insideHorizontalWidth = 0d;
            var insideVerticalWidth = 0d;
            uint? insideBorderArgb = null;
            if (borders is not null)
            {
                // Inside widths are read whether or not the outer borders parsed. The inside
                // colour comes from insideH and falls back to insideV.
                var insideHorizontal = ParseBorderSide(borders, "insideH");
                var insideVertical = ParseBorderSide(borders, "insideV");
                insideHorizontalWidth = insideHorizontal.WidthDip;
                insideVerticalWidth = insideVertical.WidthDip;
                insideBorderArgb = insideHorizontal.ColorArgb ?? insideVertical.ColorArgb;
            }

            int[]? defaultCellMarginTwips = null;
            var cellMargins = FindChildByLocalName(tableProperties, "tblCellMar");
            if (cellMargins is not null)
            {
                // Cell margins are stored as a twips array so they can be copied between styles
                // and into table metadata unchanged.
                defaultCellMarginTwips = ToMarginTwips(ParseMarginElement(cellMargins));
            }

            _tableStyles[styleId] = new TableStyleFormatting(
                borderThickness,
                borderBrushArgb,
                defaultCellMarginTwips,
                hasBorders,
                insideHorizontalWidth,
                insideVerticalWidth,
                insideBorderArgb);
            if (style.Default?.Value ?? false)
            {
                _defaultTableStyleId = styleId;
            }
        }
    }

    private static bool TryParseBorderElement(
        OpenXmlElement? element,
        out Thickness thickness,
        out uint? brushArgb,
        bool allowDefaultAuto)
    {
        thickness = default;
        brushArgb = null;
        if (element is null)
        {
            return false;
        }

        var top = ParseBorderSide(element, "top");
        var left = ParseBorderSide(element, "left");
        var bottom = ParseBorderSide(element, "bottom");
        var right = ParseBorderSide(element, "right");
        // Missing sides parse as default with zero width, so an element with no visible side
        // returns false.
        if (top.WidthDip <= 0d && left.WidthDip <= 0d && bottom.WidthDip <= 0d && right.WidthDip <= 0d)
        {
            return false;
        }

        // A missing side has IsDefaultAuto false, so the set counts as default/auto only when all
        // four sides are present and each one qualifies.
        var isDefaultAuto = top.IsDefaultAuto && left.IsDefaultAuto && bottom.IsDefaultAuto && right.IsDefaultAuto;
        if (!allowDefaultAuto && isDefaultAuto)
        {
            return false;
        }

        thickness = new Thickness(left.WidthDip, top.WidthDip, right.WidthDip, bottom.WidthDip);
        // The colour comes from the first side with a parsed colour, in top, left, bottom, right
        // order, even if that side has zero width.
        brushArgb = top.ColorArgb ?? left.ColorArgb ?? bottom.ColorArgb ?? right.ColorArgb;
        return true;
    }

    private static ParsedBorderSide ParseBorderSide(OpenXmlElement element, string side)
    {
        var sideElement = FindChildByLocalName(element, side);
        if (sideElement is null)
        {
            return default;
        }

        var value = GetAttributeValue(sideElement, "val");
        // nil and none give zero width and no colour, and they never count as default/auto.
        if (string.Equals(value, "nil", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "none", StringComparison.OrdinalIgnoreCase))
        {
            return new ParsedBorderSide(0d, null, false);
        }

        var size = 0;
        var sizeText = GetAttributeValue(sideElement, "sz");
        if (!string.IsNullOrEmpty(sizeText))
        {
            // An sz value that doesn't parse leaves size at zero, which gives zero width.
            int.TryParse(sizeText, out size);
        }

        // w:sz is in eighths of a point.
        var width = size > 0 ? size / 8d * 96d / 72d : 0d;
        var color = GetAttributeValue(sideElement, "color");
        uint? colorArgb = !string.IsNullOrWhiteSpace(color)
            ? DocxFormatConverter.ParseHexColor(color)
            : null;
        var space = GetAttributeValue(sideElement, "space");
        // The default/auto test compares the raw attribute strings. Example: val single, sz 4,
        // color auto and no space attribute match; color 000000 or sz 8 do not.
        var isDefaultAuto =
            string.Equals(value, "single", StringComparison.OrdinalIgnoreCase) &&
            size == 4 &&
            (string.IsNullOrEmpty(color) || string.Equals(color, "auto", StringComparison.OrdinalIgnoreCase)) &&
            (string.IsNullOrEmpty(space) || space == "0");
        return new ParsedBorderSide(width, colorArgb, isDefaultAuto);
    }

    private static string? GetAttributeValue(OpenXmlElement element, string localName)
    {
        // Returns the value of the first attribute with this local name, whatever its namespace,
        // or null when none matches.
        var attributes = element.GetAttributes();
        for (var i = 0; i < attributes.Count; i++)
        {
            var attribute = attributes[i];
            if (string.Equals(attribute.LocalName, localName, StringComparison.Ordinal))
            {
                return attribute.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Inside borders of the table: direct inside borders win per axis over
    /// the style's. A direct pair that is only Word's default single/auto
    /// border defers to the style.
    /// </summary>
    private TableInteriorBorders ResolveInteriorBorders(TableBorders? borders, in TableStyleFormatting styleFormatting)
    {
        // Direct inside borders are set aside only when insideH and insideV are both present and
        // both are the default single/auto border. One default/auto side with the other side
        // missing still counts as direct.
        var isDefaultAuto = borders is not null &&
            IsDefaultAutoBorder(borders.InsideHorizontalBorder) &&
            IsDefaultAutoBorder(borders.InsideVerticalBorder);
        var directBorders = borders is not null && !isDefaultAuto ? borders : null;
        var insideHorizontal = directBorders?.InsideHorizontalBorder;
        // On each axis a present direct side wins, even a nil one, which sets that axis to zero
        // over the style. Example: a direct insideH of nil, no direct insideV and a style insideV
        // of 1.33 give widths of 0 and 1.33.
        var horizontalWidth = insideHorizontal is not null ? GetBorderWidth(insideHorizontal) : styleFormatting.InsideHorizontalWidth;
        var insideVertical = directBorders?.InsideVerticalBorder;
        var verticalWidth = insideVertical is not null ? GetBorderWidth(insideVertical) : styleFormatting.InsideVerticalWidth;
        if (horizontalWidth <= 0d && verticalWidth <= 0d)
        {
            return default;
        }

        var colorArgb = GetBorderColor(directBorders?.InsideHorizontalBorder)
            ?? GetBorderColor(directBorders?.InsideVerticalBorder)
            ?? styleFormatting.InsideBorderArgb;
        // The colour prefers the direct horizontal border, then the direct vertical border, then
        // the style's inside colour. It falls back to opaque black, 0xFF000000, when none is
        // known.
        return new TableInteriorBorders(horizontalWidth, verticalWidth, colorArgb ?? 0xFF000000u);
    }

    private static bool TryResolveTableBorders(
        TableBorders? borders,
        in TableStyleFormatting styleFormatting,
        out Thickness thickness,
        out uint? brushArgb)
    {
        // The style's outer thickness applies only when the style reports borders; otherwise every
        // fallback side is zero.
        var styleThickness = styleFormatting.HasBorders && styleFormatting.BorderThickness is { } styleBorder
            ? styleBorder
            : default(Thickness);
        // Direct outer borders are dropped only when all four sides are present and each is the
        // default single/auto border; the style then supplies every side.
        var isDefaultAuto = borders is not null &&
            IsDefaultAutoBorder(borders.TopBorder) &&
            IsDefaultAutoBorder(borders.LeftBorder) &&
            IsDefaultAutoBorder(borders.BottomBorder) &&
            IsDefaultAutoBorder(borders.RightBorder);
        var directBorders = borders is not null && !isDefaultAuto ? borders : null;
        // A present direct side wins, and a nil one sets that side to zero. Absent sides take the
        // style width.
        var top = GetSideWidth(directBorders?.TopBorder, styleThickness.Top);
        var left = GetSideWidth(directBorders?.LeftBorder, styleThickness.Left);
        var bottom = GetSideWidth(directBorders?.BottomBorder, styleThickness.Bottom);
        var right = GetSideWidth(directBorders?.RightBorder, styleThickness.Right);
        thickness = new Thickness(left, top, right, bottom);
        // The brush prefers the first direct side with a colour, then the style's brush. The
        // colour may come from a side whose width is zero.
        brushArgb = GetBorderColor(directBorders?.TopBorder)
            ?? GetBorderColor(directBorders?.LeftBorder)
            ?? GetBorderColor(directBorders?.BottomBorder)
            ?? GetBorderColor(directBorders?.RightBorder)
            ?? (styleFormatting.HasBorders ? styleFormatting.BorderBrushArgb : null);
        // The result reports whether any side is visible; thickness and brush are filled in either
        // way.
        return top > 0d || left > 0d || bottom > 0d || right > 0d;
    }

    private static double GetBorderWidth(BorderType border)
    {
        // nil and none are invisible. Any other style, including a missing val, takes its width
        // from sz.
        var value = border.Val?.Value;
        if (value == BorderValues.Nil || value == BorderValues.None)
        {
            return 0d;
        }

        return GetBorderSizeWidth(border);
    }

    private static double GetOptionalBorderWidth(BorderType? border)
    {
        return border is not null ? GetBorderWidth(border) : 0d;
    }

    private static uint? GetVisibleBorderColor(BorderType? border)
    {
        // A colour is returned only for a visible side, so an invisible side never supplies a
        // cell's border brush.
        if (!(GetOptionalBorderWidth(border) > 0d))
        {
            return null;
        }

        return GetBorderColor(border);
    }

    private static double GetBorderSizeWidth(BorderType? border)
    {
        // A border without sz has no width.
        if (border?.Size is null)
        {
            return 0d;
        }

        // w:sz is in eighths of a point.
        return border.Size.Value / 8d * 96d / 72d;
    }

    private static uint? GetBorderColor(BorderType? border)
    {
        if (border?.Color is null)
        {
            return null;
        }

        // A border with no colour attribute gives null; otherwise the value is passed to
        // ParseHexColor.
        return DocxFormatConverter.ParseHexColor(border.Color.Value);
    }

    /// <summary>
    /// Whether the border is Word's default single, size 4, auto-colored
    /// border with no spacing.
    /// </summary>
    private static bool IsDefaultAutoBorder(BorderType? border)
    {
        if (border is null)
        {
            return false;
        }

        var isSingle = border.Val?.Value == BorderValues.Single;
        var isDefaultSize = border.Size is not null && border.Size.Value == 4u;
        var color = border.Color?.Value;
        var isAutoColor = string.IsNullOrEmpty(color) || string.Equals(color, "auto", StringComparison.OrdinalIgnoreCase);
        var hasNoSpace = border.Space is null || border.Space.Value == 0u;
        return isSingle && isDefaultSize && isAutoColor && hasNoSpace;
    }

    private static uint? ReadRowBackgroundArgb(TableRow row)
    {
        // The value is a decimal unsigned integer read with the invariant culture. Example:
        // "4294901760" is 0xFFFF0000, while a hex string such as "FFFF0000" fails to parse and
        // gives null.
        foreach (var attribute in row.ExtendedAttributes)
        {
            if (attribute.LocalName == TableRowBackgroundArgbAttribute &&
                attribute.NamespaceUri == AvaloniaDocxExtensionNamespaceUri &&
                uint.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var argb))
            {
                return argb;
            }
        }

        return null;
    }

    private static int? ReadTableMarginAttribute(TableProperties? tableProperties, string attributeName)
    {
        if (tableProperties is null)
        {
            return null;
        }

        // The first attribute with the matching name and namespace that parses as an int wins. An
        // attribute that fails to parse is skipped and the search continues.
        foreach (var attribute in tableProperties.ExtendedAttributes)
        {
            if (attribute.LocalName == attributeName &&
                attribute.NamespaceUri == AvaloniaDocxExtensionNamespaceUri &&
                int.TryParse(attribute.Value, out var twips))
            {
                return twips;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads <see cref="TableColumnDefinitionsAttribute"/>. The whole set is
    /// withheld when a token is malformed or the token count disagrees with
    /// the grid's column count.
    /// </summary>
    private static TableColumnWidth[]? ReadColumnDefinitions(TableProperties? tableProperties, int gridColumnCount)
    {
        if (tableProperties is null)
        {
            return null;
        }

        string? definitions = null;
        foreach (var attribute in tableProperties.ExtendedAttributes)
        {
            if (attribute.LocalName == TableColumnDefinitionsAttribute &&
                attribute.NamespaceUri == AvaloniaDocxExtensionNamespaceUri)
            {
                definitions = attribute.Value;
                break;
            }
        }

        if (string.IsNullOrWhiteSpace(definitions))
        {
            return null;
        }

        // Empty tokens are removed and each token is trimmed. Example: "star:2; auto:0 ;px:120"
        // with three grid columns gives Star 2, Auto 1 (raised from 0) and Pixel 120.
        var tokens = definitions.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (tokens.Length == 0)
        {
            return null;
        }

        // A grid with no usable widths reports zero columns, which lets any positive number of
        // tokens through.
        if (gridColumnCount > 0 && tokens.Length != gridColumnCount)
        {
            return null;
        }

        var columns = new TableColumnWidth[tokens.Length];
        for (var i = 0; i < tokens.Length; i++)
        {
            var token = tokens[i];
            var separator = token.IndexOf(':');
            // The colon must have text on both sides; "star:" and ":2" each reject the whole set.
            if (separator <= 0 || separator >= token.Length - 1)
            {
                return null;
            }

            var unit = token.Substring(0, separator).Trim();
            if (!double.TryParse(token.Substring(separator + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return null;
            }

            Avalonia.Controls.GridUnitType unitType;
            // Unit names are compared case-insensitively, and "*" is accepted for star. Every
            // value is clamped to at least 1.
            if (string.Equals(unit, "star", StringComparison.OrdinalIgnoreCase) || unit == "*")
            {
                unitType = Avalonia.Controls.GridUnitType.Star;
                value = Math.Max(1d, value);
            }
            else if (string.Equals(unit, "auto", StringComparison.OrdinalIgnoreCase))
            {
                unitType = Avalonia.Controls.GridUnitType.Auto;
                value = Math.Max(1d, value);
            }
            else if (string.Equals(unit, "px", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(unit, "pixel", StringComparison.OrdinalIgnoreCase))
            {
                unitType = Avalonia.Controls.GridUnitType.Pixel;
                value = Math.Max(1d, value);
            }
            else
            {
                // An unrecognised unit rejects every column, not just that token.
                return null;
            }

            columns[i] = new TableColumnWidth(value, unitType);
        }

        return columns;
    }

    internal static double GetSideWidth(BorderType? side, double styleWidth)
    {
        // A present direct side always wins, even a nil one with zero width; only an absent side
        // falls back to the style width.
        if (side is not null)
        {
            return GetBorderWidth(side);
        }

        return styleWidth;
    }
}
