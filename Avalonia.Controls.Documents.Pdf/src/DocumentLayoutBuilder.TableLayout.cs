/*
 * Lays out tables using the builder's shared cursor and output lists. LayoutTable places cells on
 * a row and column grid that honours spans, fixes column widths with ComputeColumnWidths, and lays
 * each cell's content out from a zero top inside a FlowScope. Once all cells are measured it
 * derives row heights, moves each scope into its row with ShiftScope, and groups rows joined by
 * row spans into bands. Background fills and a merged border grid from EmitGrid are then inserted
 * ahead of the cells' own shapes, so they paint underneath.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;

internal sealed partial class DocumentLayoutBuilder
{
    private void LayoutTable(TableSnapshotNode table, double indentLeft, double maxWidth, LayoutContext context, int depth)
    {
        var formatting = table.BlockFormatting;
        var margin = NormalizeThickness(formatting.Margin);
        var border = NormalizeThickness(formatting.BorderThickness);
        var padding = NormalizeThickness(formatting.Padding);
        var tableContext = context;
        tableContext.Push(table);

        var rows = new List<SnapshotNode>();
        var groups = new List<(SnapshotNode Group, int Start, int Count)>();
        // Rows may sit directly in the table or inside row groups. Each top-level group records
        // its first row and its row count, which its background fill uses.
        CollectRows(table, rows, groups);

        // Place every cell on the grid, skipping slots that an earlier row or column span covers.
        var cells = new List<(SnapshotNode Cell, int Row, int Column, int RowSpan, int ColumnSpan)>();
        var covered = new HashSet<(int Row, int Column)>();
        var columnCount = 0;

        // Example: row 0 holds A with RowSpan 2, then B. A takes slot (0,0) and marks (1,0)
        // covered, and B takes (0,1). In row 1 the first cell skips the covered slot and lands in
        // column 1.
        for (var row = 0; row < rows.Count; row++)
        {
            var column = 0;

            foreach (var cell in rows[row].Children)
            {
                if (cell.Kind != TextDocumentNodeKind.TableCell)
                {
                    continue;
                }

                while (covered.Contains((row, column)))
                {
                    column++;
                }

                var cellFormatting = (cell as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
                // Unset spans, and spans below 1, count as 1.
                var columnSpan = Math.Max(1, cellFormatting.ColumnSpan.GetValueOrDefault(1));
                var rowSpan = Math.Max(1, cellFormatting.RowSpan.GetValueOrDefault(1));
                cells.Add((cell, row, column, rowSpan, columnSpan));

                for (var spannedRow = row; spannedRow < row + rowSpan; spannedRow++)
                {
                    for (var spannedColumn = column; spannedColumn < column + columnSpan; spannedColumn++)
                    {
                        if (spannedRow != row || spannedColumn != column)
                        {
                            // Slots a span reaches beyond the last row are marked too, but they
                            // are never looked up, because later loops clamp end rows to
                            // rows.Count.
                            covered.Add((spannedRow, spannedColumn));
                        }
                    }
                }

                column += columnSpan;
            }

            // The column count is the furthest column any row reached with its own cells.
            columnCount = Math.Max(columnCount, column);
        }

        // The content box uses the widened outer border, so the thickest outer cell border fits
        // between the margin and the grid.
        var outerBorder = OuterBorder(border, cells, rows.Count, columnCount);
        var top = _cursorY + margin.Top;
        var contentLeft = indentLeft + margin.Left + outerBorder.Left + padding.Left;
        var contentWidth = Math.Max(0, maxWidth - margin.Left - margin.Right - outerBorder.Left - outerBorder.Right - padding.Left - padding.Right);
        _cursorY = top + outerBorder.Top + padding.Top;
        var chromeIndex = _shapes.Count;

        // A table with no rows or no columns draws only its background, but still uses up its
        // margins, border and padding.
        if (columnCount == 0 || rows.Count == 0)
        {
            _cursorY += padding.Bottom + outerBorder.Bottom;
            EmitTableBackground(chromeIndex, table, indentLeft + margin.Left, top, outerBorder, padding, 0);
            _cursorY += margin.Bottom;
            return;
        }

        // Column widths follow the table's column definitions when there are any, so their count
        // may differ from columnCount. Cell positions are clamped to them below, and a cell that
        // starts past the last defined column gets zero width.
        var columnWidths = ComputeColumnWidths(table.TableFormatting.Columns, columnCount, contentWidth, out var gridWidth);
        // columnEdges are offsets from the content left: widths 100 and 50 give edges 0, 100 and
        // 150.
        var columnEdges = new double[columnWidths.Length + 1];

        for (var column = 0; column < columnWidths.Length; column++)
        {
            columnEdges[column + 1] = columnEdges[column] + columnWidths[column];
        }

        var gridTop = _cursorY;
        var scopes = new FlowScope[cells.Count];
        var cellHeights = new double[cells.Count];
        var rowHeights = new double[rows.Count];

        for (var row = 0; row < rows.Count; row++)
        {
            var rowFormatting = (rows[row] as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            // Rows start at their MinHeight, never negative; cells can only make them taller.
            rowHeights[row] = Math.Max(0, rowFormatting.MinHeight.GetValueOrDefault());
        }

        // Each cell is laid out from a zero top and moved into its row once the row heights are known.
        for (var cellIndex = 0; cellIndex < cells.Count; cellIndex++)
        {
            var cell = cells[cellIndex];
            var firstColumn = Math.Min(cell.Column, columnWidths.Length);
            var cellLeft = contentLeft + columnEdges[firstColumn];
            var cellWidth = columnEdges[Math.Min(columnWidths.Length, cell.Column + cell.ColumnSpan)] - columnEdges[firstColumn];
            // Each cell runs inside a scope that records where its output starts in every list.
            // The cursor is reset to the cell's own top offset from zero, so the cell's output is
            // first placed relative to its row top.
            var scope = BeginScope();
            var cellContext = tableContext;
            // Row and cell are pushed after the table, in nesting order, before the cell's blocks
            // resolve their formatting.
            cellContext.Push(rows[cell.Row]);
            cellContext.Push(cell.Cell);
            var cellFormatting = (cell.Cell as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            var cellMargin = NormalizeThickness(cellFormatting.Margin);
            var cellBorder = NormalizeThickness(cellFormatting.BorderThickness);
            var cellPadding = NormalizeThickness(cellFormatting.Padding);
            var innerLeft = cellLeft + cellMargin.Left + cellBorder.Left + cellPadding.Left;
            var innerWidth = Math.Max(0, cellWidth - cellMargin.Left - cellMargin.Right - cellBorder.Left - cellBorder.Right - cellPadding.Left - cellPadding.Right);
            _cursorY = cellMargin.Top + cellBorder.Top + cellPadding.Top;

            foreach (var child in cell.Cell.Children)
            {
                LayoutBlock(child, innerLeft, innerWidth, cellContext, depth);
            }

            _cursorY += cellPadding.Bottom + cellBorder.Bottom + cellMargin.Bottom;
            // Because layout started at zero, the cursor now equals the cell's full height
            // including its margins.
            cellHeights[cellIndex] = _cursorY;
            // EndScope also puts the cursor back to gridTop, so every cell starts from the same
            // place.
            scopes[cellIndex] = EndScope(scope);

            // Only single-row cells set row heights here. Spanning cells are handled once all
            // single-row heights are known.
            if (cell.RowSpan == 1)
            {
                rowHeights[cell.Row] = Math.Max(rowHeights[cell.Row], cellHeights[cellIndex]);
            }
        }

        // Row-spanning cells spread whatever height their rows lack evenly across them.
        for (var cellIndex = 0; cellIndex < cells.Count; cellIndex++)
        {
            var cell = cells[cellIndex];

            if (cell.RowSpan <= 1)
            {
                continue;
            }

            var spannedHeight = 0.0;
            var endRow = Math.Min(rows.Count, cell.Row + cell.RowSpan);

            for (var row = cell.Row; row < endRow; row++)
            {
                spannedHeight += rowHeights[row];
            }

            // Example: a cell 90 high over rows of 30 and 40 lacks 20, so each row grows by 10, to
            // 40 and 50. Spanning cells are handled in list order, so a later one sees any growth
            // an earlier one added.
            var missing = cellHeights[cellIndex] - spannedHeight;

            if (missing > 0)
            {
                var share = missing / (endRow - cell.Row);

                for (var row = cell.Row; row < endRow; row++)
                {
                    rowHeights[row] += share;
                }
            }
        }

        var rowEdges = new double[rows.Count + 1];
        rowEdges[0] = gridTop;

        for (var row = 0; row < rows.Count; row++)
        {
            rowEdges[row + 1] = rowEdges[row] + rowHeights[row];
        }

        // A row is continued when a cell from an earlier row spans into it.
        var continued = new bool[rows.Count];

        foreach (var cell in cells)
        {
            for (int endRow = Math.Min(rows.Count, cell.Row + cell.RowSpan), row = cell.Row + 1; row < endRow; row++)
            {
                continued[row] = true;
            }
        }

        // Rows joined by a row span share one band, so they stay together.
        var bandIds = new int[rows.Count];

        for (var row = 0; row < rows.Count; row++)
        {
            // Example: with a two-row span starting at row 1, rows 0 to 3 get ids n, n+1, n+1 and
            // n+2, where n is the next free id. Ids keep counting up across tables.
            bandIds[row] = row <= 0 || !continued[row] ? _nextBandId++ : bandIds[row - 1];
        }

        for (var row = 0; row < rows.Count; row++)
        {
            var bandId = bandIds[row];
            // Each band's bounds are the union of its rows' absolute tops and bottoms.
            _bandBounds[bandId] = _bandBounds.TryGetValue(bandId, out var bounds)
                ? (Math.Min(bounds.Top, rowEdges[row]), Math.Max(bounds.Bottom, rowEdges[row + 1]))
                : (rowEdges[row], rowEdges[row + 1]);
        }

        for (var cellIndex = 0; cellIndex < cells.Count; cellIndex++)
        {
            var cell = cells[cellIndex];
            var endRow = Math.Min(rows.Count, cell.Row + cell.RowSpan);
            var slotHeight = rowEdges[endRow] - rowEdges[cell.Row];
            var cellFormatting = (cell.Cell as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            // Example: a slot 50 high with a cell 30 high leaves slack 20, giving an offset of 10
            // for Center, 20 for Bottom and 0 otherwise. A cell taller than its slot gets no
            // negative offset.
            var slack = Math.Max(0, slotHeight - cellHeights[cellIndex]);
            var alignmentOffset = cellFormatting.VerticalAlignment switch
            {
                VerticalAlignment.Center => slack / 2,
                VerticalAlignment.Bottom => slack,
                _ => 0.0,
            };
            // Moves the cell's lines, shapes, links, markers and paragraphs from their zero-based
            // positions down to the row top plus the alignment offset, and tags its lines with the
            // row's band.
            ShiftScope(scopes[cellIndex], rowEdges[cell.Row] + alignmentOffset, bandIds[cell.Row]);
        }

        // Fills are listed in order: group fills, then row fills, then cell fills, then the border
        // grid, so the more specific ones paint over the broader ones. Group and row fills span
        // the grid width, not the full content width.
        var shapes = new List<AnchoredShape>();

        foreach (var group in groups)
        {
            if (group.Count > 0 && group.Group.TextElementFormatting.BackgroundArgb is { } groupArgb)
            {
                shapes.Add(AnchoredShape.Fill(new Rect(contentLeft, rowEdges[group.Start], gridWidth, rowEdges[group.Start + group.Count] - rowEdges[group.Start]), groupArgb));
            }
        }

        for (var row = 0; row < rows.Count; row++)
        {
            if (rows[row].TextElementFormatting.BackgroundArgb is { } rowArgb)
            {
                shapes.Add(AnchoredShape.Fill(new Rect(contentLeft, rowEdges[row], gridWidth, rowHeights[row]), rowArgb));
            }
        }

        // grid maps every slot to the cell covering it, together with that cell's border, its
        // border colour and whether all four sides are equal and positive. Slots that no cell
        // covers stay null.
        var grid = new (SnapshotNode Cell, Thickness Border, uint? BorderArgb, bool Uniform)?[rows.Count][];

        for (var row = 0; row < rows.Count; row++)
        {
            grid[row] = new (SnapshotNode Cell, Thickness Border, uint? BorderArgb, bool Uniform)?[columnWidths.Length];
        }

        foreach (var cell in cells)
        {
            var endRow = Math.Min(rows.Count, cell.Row + cell.RowSpan);
            var firstColumn = Math.Min(cell.Column, columnWidths.Length);
            var endColumn = Math.Min(columnWidths.Length, cell.Column + cell.ColumnSpan);
            var slotHeight = rowEdges[endRow] - rowEdges[cell.Row];
            var slotLeft = contentLeft + columnEdges[firstColumn];
            var slotWidth = columnEdges[endColumn] - columnEdges[firstColumn];
            var cellFormatting = (cell.Cell as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            var cellMargin = NormalizeThickness(cellFormatting.Margin);
            var cellBorder = NormalizeThickness(cellFormatting.BorderThickness);
            var uniform = cellBorder.Left > 0 && cellBorder.Left == cellBorder.Top && cellBorder.Top == cellBorder.Right && cellBorder.Right == cellBorder.Bottom;

            for (var row = cell.Row; row < endRow; row++)
            {
                for (var column = firstColumn; column < endColumn; column++)
                {
                    grid[row][column] = (cell.Cell, cellBorder, cellFormatting.BorderBrushArgb, uniform);
                }
            }

            if (cell.Cell.TextElementFormatting.BackgroundArgb is { } cellArgb)
            {
                // A cell's fill covers its whole slot, across every spanned row and column, minus
                // the cell's margins.
                shapes.Add(AnchoredShape.Fill(
                    new Rect(
                        slotLeft + cellMargin.Left,
                        rowEdges[cell.Row] + cellMargin.Top,
                        Math.Max(0, slotWidth - cellMargin.Left - cellMargin.Right),
                        Math.Max(0, slotHeight - cellMargin.Top - cellMargin.Bottom)),
                    cellArgb));
            }
        }

        // The cursor jumps to the bottom of the last row, since the cell layouts left it at
        // gridTop.
        _cursorY = rowEdges[rows.Count];
        var tableFormatting = table.TableFormatting;
        var verticalEdges = new double[columnWidths.Length + 1];

        for (var column = 0; column <= columnWidths.Length; column++)
        {
            verticalEdges[column] = contentLeft + columnEdges[column];
        }

        // Outer edges fall back to the table's own border rather than the widened one; inner edges
        // fall back to InsideBorderWidth.
        EmitGrid(shapes, grid, rowEdges, verticalEdges, border, formatting.BorderBrushArgb, tableFormatting.InsideBorderWidth, tableFormatting.InsideBorderArgb);
        // All grid chrome goes in at the index taken before any cell was laid out, so it paints
        // beneath the shapes the cells emitted.
        _shapes.InsertRange(chromeIndex, shapes);
        _cursorY += padding.Bottom + outerBorder.Bottom;
        // The background is inserted at the same index afterwards, which puts it under the grid
        // chrome too.
        EmitTableBackground(chromeIndex, table, indentLeft + margin.Left, top, outerBorder, padding, gridWidth);
        _cursorY += margin.Bottom;
    }

    /// <summary>
    /// The table's outer border, widened on each side to the thickest border of a cell on that side.
    /// </summary>
    private static Thickness OuterBorder(Thickness border,
        List<(SnapshotNode Cell, int Row, int Column, int RowSpan, int ColumnSpan)> cells, int rowCount, int columnCount)
    {
        // Without cells the table border is used unchanged.
        if (cells.Count == 0)
        {
            return border;
        }

        var left = border.Left;
        var top = border.Top;
        var right = border.Right;
        var bottom = border.Bottom;

        foreach (var cell in cells)
        {
            var cellFormatting = (cell.Cell as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
            var cellBorder = NormalizeThickness(cellFormatting.BorderThickness);

            if (cell.Column == 0)
            {
                left = Math.Max(left, cellBorder.Left);
            }

            if (cell.Row == 0)
            {
                top = Math.Max(top, cellBorder.Top);
            }

            // A cell widens the right side only when its span ends exactly at the last column. It
            // widens the bottom when its span reaches or passes the last row.
            if (cell.Column + cell.ColumnSpan == columnCount)
            {
                right = Math.Max(right, cellBorder.Right);
            }

            if (cell.Row + cell.RowSpan >= rowCount)
            {
                bottom = Math.Max(bottom, cellBorder.Bottom);
            }
        }

        return new Thickness(left, top, right, bottom);
    }

    private void EmitTableBackground(int index, TableSnapshotNode table, double left, double top, Thickness border, Thickness padding, double gridWidth)
    {
        if (table.TextElementFormatting.BackgroundArgb is not { } backgroundArgb)
        {
            return;
        }

        // The width hugs the grid rather than filling maxWidth: 1 + 4 + 300 + 4 + 1 = 310 for a 1
        // border, 4 padding and a 300 grid. The height runs from below the top margin to the
        // current cursor.
        var width = border.Left + padding.Left + gridWidth + padding.Right + border.Right;
        _shapes.Insert(index, AnchoredShape.Fill(new Rect(left, top, width, _cursorY - top), backgroundArgb));
    }

    /// <summary>
    /// Draws the table as one connected grid: every edge between two different cells (or a cell and
    /// the table's outside) takes the stronger of the two adjoining borders, falling back to the
    /// table's own border outside and its inside border within; segments extend into the edges
    /// they meet so corners close.
    /// </summary>
    private static void EmitGrid(List<AnchoredShape> shapes,
        (SnapshotNode Cell, Thickness Border, uint? BorderArgb, bool Uniform)?[][] grid,
        double[] rowEdges, double[] columnEdges, Thickness outerBorder, uint? outerArgb, double insideWidth, uint? insideArgb)
    {
        var rowCount = grid.Length;
        var columnCount = rowCount > 0 ? grid[0].Length : 0;

        if (rowCount == 0 || columnCount == 0)
        {
            return;
        }

        // horizontal[r][c] is the segment along row boundary r under column c; there are rowCount
        // + 1 such boundaries.
        var horizontal = new GridEdge?[rowCount + 1][];

        for (var row = 0; row <= rowCount; row++)
        {
            horizontal[row] = new GridEdge?[columnCount];
            var outside = row == 0 || row == rowCount;

            for (var column = 0; column < columnCount; column++)
            {
                var above = row > 0 ? grid[row - 1][column] : null;
                var below = row < rowCount ? grid[row][column] : null;

                // No edge is drawn inside a cell that covers both sides, nor between two empty
                // slots.
                if (above is { } upper && below is { } lower && ReferenceEquals(upper.Cell, lower.Cell))
                {
                    continue;
                }

                if (!above.HasValue && !below.HasValue)
                {
                    continue;
                }

                // The outermost boundaries fall back to the table's top or bottom border and inner
                // ones to the inside width. An inner boundary between a cell and an empty slot
                // therefore uses the inside fallback when the cell has no border there.
                var fallbackWidth = outside ? (row == 0 ? outerBorder.Top : outerBorder.Bottom) : insideWidth;
                var fallbackArgb = outside ? outerArgb : insideArgb;

                if (ResolveEdge(
                        above?.Border.Bottom ?? 0, above?.BorderArgb, above?.Uniform ?? false,
                        below?.Border.Top ?? 0, below?.BorderArgb, below?.Uniform ?? false,
                        fallbackWidth, fallbackArgb, out var thickness, out var argb))
                {
                    // Inner edges are centred on the boundary. Outer edges are pushed outward by
                    // half their thickness so they lie just outside the grid: a 2 thick top edge
                    // at y 100 gets centre 99 and covers 98 to 100.
                    var center = outside ? rowEdges[row] + (row == 0 ? -1 : 1) * thickness / 2 : rowEdges[row];
                    horizontal[row][column] = new GridEdge(thickness, center, argb);
                }
            }
        }

        // vertical[r][c] is the segment along column boundary c beside row r.
        var vertical = new GridEdge?[rowCount][];

        for (var row = 0; row < rowCount; row++)
        {
            vertical[row] = new GridEdge?[columnCount + 1];

            for (var column = 0; column <= columnCount; column++)
            {
                var outside = column == 0 || column == columnCount;
                var before = column > 0 ? grid[row][column - 1] : null;
                var after = column < columnCount ? grid[row][column] : null;

                if (before is { } leftCell && after is { } rightCell && ReferenceEquals(leftCell.Cell, rightCell.Cell))
                {
                    continue;
                }

                if (!before.HasValue && !after.HasValue)
                {
                    continue;
                }

                var fallbackWidth = outside ? (column == 0 ? outerBorder.Left : outerBorder.Right) : insideWidth;
                var fallbackArgb = outside ? outerArgb : insideArgb;

                if (ResolveEdge(
                        before?.Border.Right ?? 0, before?.BorderArgb, before?.Uniform ?? false,
                        after?.Border.Left ?? 0, after?.BorderArgb, after?.Uniform ?? false,
                        fallbackWidth, fallbackArgb, out var thickness, out var argb))
                {
                    // Outer vertical edges likewise sit just outside the grid's left and right
                    // sides.
                    var center = outside ? columnEdges[column] + (column == 0 ? -1 : 1) * thickness / 2 : columnEdges[column];
                    vertical[row][column] = new GridEdge(thickness, center, argb);
                }
            }
        }

        for (var row = 0; row <= rowCount; row++)
        {
            for (var column = 0; column < columnCount; column++)
            {
                if (horizontal[row][column] is not { } edge)
                {
                    continue;
                }

                var start = columnEdges[column];

                // A segment ends at the centre of the thicker vertical edge crossing it. It
                // reaches that edge's far side only at an open end, where one vertical edge meets
                // the point and no horizontal segment continues past it, as at a table corner;
                // this fills the corner.
                if (ThickerAtRowBoundary(vertical, row, column, rowCount, out var startShared) is { } startEdge)
                {
                    var extend = !startShared && (column <= 0 || !horizontal[row][column - 1].HasValue);
                    start = extend ? startEdge.Center - startEdge.Thickness / 2 : startEdge.Center;
                }

                var end = columnEdges[column + 1];

                if (ThickerAtRowBoundary(vertical, row, column + 1, rowCount, out var endShared) is { } endEdge)
                {
                    var extend = !endShared && (column + 1 >= columnCount || !horizontal[row][column + 1].HasValue);
                    end = extend ? endEdge.Center + endEdge.Thickness / 2 : endEdge.Center;
                }

                // The width is clamped at zero when thick crossing edges leave no room.
                shapes.Add(AnchoredShape.Frame(new Rect(start, edge.Center - edge.Thickness / 2, Math.Max(0, end - start), edge.Thickness), edge.Argb));
            }
        }

        for (var row = 0; row < rowCount; row++)
        {
            for (var column = 0; column <= columnCount; column++)
            {
                if (vertical[row][column] is not { } edge)
                {
                    continue;
                }

                var start = rowEdges[row];

                // Vertical segments are trimmed and extended the same way, against the thicker
                // horizontal edge at each end.
                if (ThickerAtColumnBoundary(horizontal, row, column, columnCount, out var startShared) is { } startEdge)
                {
                    var extend = !startShared && (row <= 0 || !vertical[row - 1][column].HasValue);
                    start = extend ? startEdge.Center - startEdge.Thickness / 2 : startEdge.Center;
                }

                var end = rowEdges[row + 1];

                if (ThickerAtColumnBoundary(horizontal, row + 1, column, columnCount, out var endShared) is { } endEdge)
                {
                    var extend = !endShared && (row + 1 >= rowCount || !vertical[row + 1][column].HasValue);
                    end = extend ? endEdge.Center + endEdge.Thickness / 2 : endEdge.Center;
                }

                shapes.Add(AnchoredShape.Frame(new Rect(edge.Center - edge.Thickness / 2, start, edge.Thickness, Math.Max(0, end - start)), edge.Argb));
            }
        }
    }

    /// <summary>
    /// The thicker of the vertical edges above and below a grid point; <paramref name="shared"/>
    /// tells whether both exist.
    /// </summary>
    private static GridEdge? ThickerAtRowBoundary(GridEdge?[][] vertical, int row, int column, int rowCount, out bool shared)
    {
        var above = row > 0 ? vertical[row - 1][column] : null;
        var below = row < rowCount ? vertical[row][column] : null;
        shared = above.HasValue && below.HasValue;
        var result = above;

        // When both have the same thickness, the edge above is kept.
        if (below is { } lower && (result is not { } upper || lower.Thickness > upper.Thickness))
        {
            result = lower;
        }

        return result;
    }

    /// <summary>
    /// The thicker of the horizontal edges left and right of a grid point; <paramref name="shared"/>
    /// tells whether both exist.
    /// </summary>
    private static GridEdge? ThickerAtColumnBoundary(GridEdge?[][] horizontal, int row, int column, int columnCount, out bool shared)
    {
        var before = column > 0 ? horizontal[row][column - 1] : null;
        var after = column < columnCount ? horizontal[row][column] : null;
        shared = before.HasValue && after.HasValue;
        var result = before;

        // When both have the same thickness, the left edge is kept.
        if (after is { } right && (result is not { } left || right.Thickness > left.Thickness))
        {
            result = right;
        }

        return result;
    }

    /// <summary>
    /// Chooses the border drawn on one grid edge from the two sides next to it. Returns false when
    /// neither side nor the fallback has a positive width, in which case no segment is drawn.
    /// </summary>
    private static bool ResolveEdge(double firstWidth, uint? firstArgb, bool firstUniform,
        double secondWidth, uint? secondArgb, bool secondUniform,
        double fallbackWidth, uint? fallbackArgb, out double thickness, out uint argb)
    {
        if (firstWidth > 0 || secondWidth > 0)
        {
            // The thicker side wins. On a tie the first side wins unless only the second has a
            // uniform border, so a width of 1 against a uniform 1 picks the second side.
            if (firstWidth > secondWidth || firstWidth == secondWidth && (!secondUniform || firstUniform))
            {
                thickness = firstWidth;
                // Uses the winner's colour, else the other side's colour, else opaque black.
                argb = firstArgb ?? secondArgb.GetValueOrDefault(0xFF000000u);
            }
            else
            {
                thickness = secondWidth;
                argb = secondArgb ?? firstArgb.GetValueOrDefault(0xFF000000u);
            }

            return true;
        }

        if (fallbackWidth > 0)
        {
            thickness = fallbackWidth;
            argb = fallbackArgb.GetValueOrDefault(0xFF000000u);
            return true;
        }

        thickness = 0;
        argb = 0;
        return false;
    }

    /// <summary>
    /// Adds TableRow children in order and descends into TableRowGroup children. Only first-level
    /// groups are reported, because the recursive call passes no group list; other child kinds are
    /// ignored.
    /// </summary>
    private static void CollectRows(SnapshotNode node, List<SnapshotNode> rows, List<(SnapshotNode Group, int Start, int Count)>? groups = null)
    {
        foreach (var child in node.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRow)
            {
                rows.Add(child);
            }
            else if (child.Kind == TextDocumentNodeKind.TableRowGroup)
            {
                var start = rows.Count;
                CollectRows(child, rows, null);
                groups?.Add((child, start, rows.Count - start));
            }
        }
    }

    /// <summary>
    /// Column widths for <paramref name="availableWidth"/>: pixel columns keep their width, auto and
    /// star columns share what is left, and the result is rounded to whole pixels.
    /// </summary>
    internal static double[] ComputeColumnWidths(TableColumnWidth[]? columns, int columnCount, double availableWidth, out double totalWidth)
    {
        double[] widths;

        if (columns == null || columns.Length <= 0)
        {
            if (columnCount <= 0)
            {
                totalWidth = 0;
                return Array.Empty<double>();
            }

            // With no definitions every column gets an equal share of at least 1, so 300 over 4
            // columns gives 75 each.
            var evenWidth = Math.Max(1, availableWidth / columnCount);
            widths = new double[columnCount];
            Array.Fill(widths, evenWidth);
        }
        else
        {
            widths = new double[columns.Length];
            var pixelCount = 0;
            var autoCount = 0;
            var starTotal = 0.0;

            for (var i = 0; i < columns.Length; i++)
            {
                var column = columns[i];

                if (column.UnitType == GridUnitType.Pixel)
                {
                    // Pixel columns are at least 1 wide and are taken off the width before the
                    // others share it; star weights are also at least 1.
                    var pixelWidth = Math.Max(1, column.Value);
                    widths[i] = pixelWidth;
                    availableWidth -= pixelWidth;
                    pixelCount++;
                }
                else if (column.UnitType == GridUnitType.Auto)
                {
                    autoCount++;
                }
                else if (column.UnitType == GridUnitType.Star)
                {
                    starTotal += Math.Max(1, column.Value);
                }
            }

            if (columns.Length - pixelCount > 0)
            {
                // Auto columns share the leftover equally only when there are no star columns.
                if (starTotal == 0 && autoCount > 0)
                {
                    var autoWidth = Math.Max(1, availableWidth / autoCount);

                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (columns[i].UnitType == GridUnitType.Auto)
                        {
                            widths[i] = autoWidth;
                        }
                    }
                }
                else if (starTotal > 0)
                {
                    var remaining = availableWidth;

                    if (autoCount > 0)
                    {
                        // When stars are present, each auto column is sized like one star unit.
                        // Example: 300 available with a 100 pixel column leaves 200. One auto
                        // column plus stars 1 and 2 gives 200 / 4 = 50 for the auto, then 150 / 3
                        // = 50 per star, so the stars get 50 and 100.
                        var autoWidth = Math.Max(1, availableWidth / (autoCount + starTotal));
                        remaining -= autoWidth * autoCount;

                        for (var i = 0; i < columns.Length; i++)
                        {
                            if (columns[i].UnitType == GridUnitType.Auto)
                            {
                                widths[i] = autoWidth;
                            }
                        }
                    }

                    var perStar = remaining / starTotal;

                    for (var i = 0; i < columns.Length; i++)
                    {
                        if (columns[i].UnitType == GridUnitType.Star)
                        {
                            widths[i] = Math.Max(1, columns[i].Value) * perStar;
                        }
                    }
                }
            }
        }

        // Rounding happens in place before the total is summed, so totalWidth is the rounded grid
        // width.
        DistributeRounding(widths);
        totalWidth = 0;

        foreach (var width in widths)
        {
            totalWidth += width;
        }

        return widths;
    }

    /// <summary>
    /// Floors every width and hands the lost whole pixels back, one each, to the widest columns.
    /// </summary>
    private static void DistributeRounding(double[] widths)
    {
        var exactTotal = 0.0;
        var flooredTotal = 0.0;

        for (var i = 0; i < widths.Length; i++)
        {
            exactTotal += widths[i];
            var floored = Math.Floor(widths[i]);
            widths[i] = floored;
            flooredTotal += floored;
        }

        // Example: 50.6 and 49.4 floor to 50 and 49, losing 1, which goes to the wider column: 51
        // and 49. The extra pixel goes by floored width, not by the size of the lost fraction.
        var remainder = (int)Math.Round(exactTotal - flooredTotal);

        if (remainder <= 0)
        {
            return;
        }

        var order = new int[widths.Length];

        for (var i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }

        // Sorts column indices by floored width, widest first. Array.Sort is not stable, so the
        // order among equal widths is not fixed.
        Array.Sort(order, (left, right) => widths[right].CompareTo(widths[left]));

        for (var i = 0; i < remainder && widths.Length != 0; i++)
        {
            widths[order[i % widths.Length]]++;
        }
    }

    /// <summary>
    /// The end fields stay zero until EndScope fills them.
    /// </summary>
    private FlowScope BeginScope() =>
        new(_lines.Count, 0, _shapes.Count, 0, _links.Count, 0, _markerLines.Count, 0, _markerShapes.Count, 0, _paragraphs.Count, 0, _cursorY);

    private FlowScope EndScope(FlowScope scope)
    {
        var ended = scope with
        {
            LinesTo = _lines.Count,
            ChromeTo = _shapes.Count,
            LinksTo = _links.Count,
            MarkerLinesTo = _markerLines.Count,
            MarkerShapesTo = _markerShapes.Count,
            ParagraphsTo = _paragraphs.Count,
        };
        // Restoring the saved cursor lets several cells be measured from the same starting point.
        _cursorY = scope.SavedY;
        return ended;
    }

    /// <summary>
    /// Moves everything a scope emitted down by <paramref name="offsetY"/> and assigns its lines to
    /// band <paramref name="bandId"/>.
    /// </summary>
    private void ShiftScope(FlowScope scope, double offsetY, int bandId)
    {
        for (var i = scope.LinesFrom; i < scope.LinesTo; i++)
        {
            var line = _lines[i];
            // Lines receive the band id along with their new top, so all lines of a band share one
            // id.
            _lines[i] = line.WithTop(line.Top + offsetY).WithBand(bandId);
        }

        for (var i = scope.ChromeFrom; i < scope.ChromeTo; i++)
        {
            var shape = _shapes[i];
            var bounds = new Rect(shape.Bounds.X, shape.Bounds.Y + offsetY, shape.Bounds.Width, shape.Bounds.Height);
            // Shapes are rebuilt with the moved bounds, keeping their fill or frame kind and
            // colour.
            _shapes[i] = shape.IsFill ? AnchoredShape.Fill(bounds, shape.Argb) : AnchoredShape.Frame(bounds, shape.Argb);
        }

        for (var i = scope.LinksFrom; i < scope.LinksTo; i++)
        {
            var link = _links[i];
            // Each link entry is read out, given new bounds and written back to the list; marker
            // shapes below are handled the same way.
            link.Bounds = new Rect(link.Bounds.X, link.Bounds.Y + offsetY, link.Bounds.Width, link.Bounds.Height);
            _links[i] = link;
        }

        for (var i = scope.MarkerLinesFrom; i < scope.MarkerLinesTo; i++)
        {
            var line = _markerLines[i];
            // Only the top of a marker line changes; it gets no band id.
            _markerLines[i] = line.WithTop(line.Top + offsetY);
        }

        for (var i = scope.MarkerShapesFrom; i < scope.MarkerShapesTo; i++)
        {
            var marker = _markerShapes[i];
            marker.Bounds = new Rect(marker.Bounds.X, marker.Bounds.Y + offsetY, marker.Bounds.Width, marker.Bounds.Height);
            _markerShapes[i] = marker;
        }

        for (var i = scope.ParagraphsFrom; i < scope.ParagraphsTo; i++)
        {
            // Paragraph layouts are advanced by the same offset.
            _paragraphs[i].Advance(offsetY);
        }
    }
}
