/*
 * Places table cells on a row-and-column grid and finds rectangular regions for merging.
 * BuildCellMap walks rows in group order and gives each cell a CellSpan, skipping slots that row
 * spans from rows above already cover. ComputeBoundingRectangle boxes the chosen cells and grows
 * the box until no placed cell crosses its edge. MergeRegion stores the result with exclusive ends
 * and tests whether a placement lies inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents;

internal readonly record struct MergeRegion(int RowStart, int ColumnStart, int RowEndExclusive, int ColumnEndExclusive)
{
    /// <summary>
    /// A placement counts only if the whole span fits. In region (0,0,2,2), a cell at row 1, column
    /// 1 with spans 1 fits, but with column span 2 it does not.
    /// </summary>
    internal bool Contains(CellSpan placement)
    {
        return placement.Row >= RowStart &&
               placement.Row + placement.RowSpan <= RowEndExclusive &&
               placement.Column >= ColumnStart &&
               placement.Column + placement.ColumnSpan <= ColumnEndExclusive;
    }
}

internal static class TableLayoutHelper
{
    internal static Dictionary<TableCell, CellSpan> BuildCellMap(
        Table table,
        out int rowCount,
        out int columnCount)
    {
        var placements = new Dictionary<TableCell, CellSpan>();
        // Slots covered by earlier cells' spans. Each cell's own anchor slot is left out, because
        // columnIndex moves past it anyway.
        var occupied = new HashSet<(int Row, int Column)>();
        var currentRow = 0;
        var maxColumns = 0;

        foreach (var rowGroup in table.RowGroups)
        {
            foreach (var row in rowGroup.Rows)
            {
                var columnIndex = 0;

                foreach (var cell in row.Cells)
                {
                    // Example: row 0 has A with RowSpan 2 and then B, and row 1 has C. A marks
                    // (1,0), so C skips to column 1, giving two rows and two columns.
                    while (occupied.Contains((currentRow, columnIndex)))
                    {
                        columnIndex++;
                    }

                    // Spans below 1 count as 1.
                    var columnSpan = Math.Max(1, cell.ColumnSpan);
                    var rowSpan = Math.Max(1, cell.RowSpan);
                    placements[cell] = new CellSpan(currentRow, columnIndex, rowSpan, columnSpan);

                    for (var spannedRow = currentRow; spannedRow < currentRow + rowSpan; spannedRow++)
                    {
                        for (var spannedColumn = columnIndex; spannedColumn < columnIndex + columnSpan; spannedColumn++)
                        {
                            if (spannedRow == currentRow && spannedColumn == columnIndex)
                            {
                                continue;
                            }

                            occupied.Add((spannedRow, spannedColumn));
                        }
                    }

                    columnIndex += columnSpan;

                    if (columnIndex > maxColumns)
                    {
                        maxColumns = columnIndex;
                    }
                }

                currentRow++;
            }
        }

        // rowCount is the number of rows walked, so a row span reaching past the last row adds no
        // rows. columnCount is the furthest column end reached in any row.
        rowCount = currentRow;
        columnCount = maxColumns;
        return placements;
    }

    internal static MergeRegion GetMergeRegion(
        IReadOnlyDictionary<TableCell, CellSpan> placements,
        IReadOnlyList<CellSpan> cells) => ComputeBoundingRectangle(placements, cells);

    internal static MergeRegion ComputeBoundingRectangle(
        IReadOnlyDictionary<TableCell, CellSpan> placements,
        IReadOnlyList<CellSpan> cells)
    {
        // The box starts inverted, so the first cell sets it. With an empty list it stays
        // (int.MaxValue, int.MaxValue, 0, 0), no placement overlaps it, and that box is returned.
        var rowStart = int.MaxValue;
        var columnStart = int.MaxValue;
        var rowEndExclusive = 0;
        var columnEndExclusive = 0;

        foreach (var cell in cells)
        {
            rowStart = Math.Min(rowStart, cell.Row);
            columnStart = Math.Min(columnStart, cell.Column);
            rowEndExclusive = Math.Max(rowEndExclusive, cell.Row + cell.RowSpan);
            columnEndExclusive = Math.Max(columnEndExclusive, cell.Column + cell.ColumnSpan);
        }

        var expanded = true;

        // Growing the box can make it overlap placements it missed before, so passes repeat until
        // one changes nothing. Bounds only grow and are limited by the placements' extent, so the
        // loop ends.
        while (expanded)
        {
            expanded = false;

            foreach (var placement in placements.Values)
            {
                // Half-open overlap test. Example: a box over rows 0-2 and columns 0-2, and a
                // placement at row 1, column 0 with column span 3, overlap. The column end then
                // grows to 3 and another pass runs.
                if (placement.Row < rowEndExclusive &&
                    placement.Row + placement.RowSpan > rowStart &&
                    placement.Column < columnEndExclusive &&
                    placement.Column + placement.ColumnSpan > columnStart)
                {
                    if (placement.Row < rowStart)
                    {
                        rowStart = placement.Row;
                        expanded = true;
                    }

                    if (placement.Column < columnStart)
                    {
                        columnStart = placement.Column;
                        expanded = true;
                    }

                    if (placement.Row + placement.RowSpan > rowEndExclusive)
                    {
                        rowEndExclusive = placement.Row + placement.RowSpan;
                        expanded = true;
                    }

                    if (placement.Column + placement.ColumnSpan > columnEndExclusive)
                    {
                        columnEndExclusive = placement.Column + placement.ColumnSpan;
                        expanded = true;
                    }
                }
            }
        }

        return new MergeRegion(rowStart, columnStart, rowEndExclusive, columnEndExclusive);
    }
}
