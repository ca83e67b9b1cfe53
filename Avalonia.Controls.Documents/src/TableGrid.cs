using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Placement of one table cell on the logical grid of a Table node subtree.
/// </summary>
internal readonly struct TableCellPlacement
{
    /// <summary>
    /// Spans are stored as resolved values, so readers never fall back to the cell's formatting.
    /// </summary>
    public TableCellPlacement(SnapshotNode node, int column, int columnSpan, int rowSpan, bool isContinuation)
    {
        Node = node;
        Column = column;
        ColumnSpan = columnSpan;
        RowSpan = rowSpan;
        IsContinuation = isContinuation;
    }

    /// <summary>The cell's snapshot node.</summary>
    public SnapshotNode Node { get; }

    /// <summary>0-based logical column the cell starts at (after gap-filling for prior row spans).</summary>
    public int Column { get; }

    /// <summary>Resolved horizontal span (always ≥ 1; missing ColumnSpan reads as 1).</summary>
    public int ColumnSpan { get; }

    /// <summary>Resolved vertical span (always ≥ 1; missing RowSpan reads as 1).</summary>
    public int RowSpan { get; }

    /// <summary>
    /// True when this placement originates from a previous row's <see cref="RowSpan"/> > 1
    /// claim rather than from a cell of the row itself.
    /// </summary>
    public bool IsContinuation { get; }
}

/// <summary>
/// Logical-grid placement resolution for a Table node subtree. The <c>RowSpan</c> and
/// <c>ColumnSpan</c> values come from each cell's
/// <see cref="Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting"/>.
/// </summary>
internal static class TableGridBuilder
{
    /// <summary>
    /// Flattens a Table node's row hierarchy (Table → direct rows or
    /// TableRowGroup → rows) and places the cells of each row on the logical grid,
    /// one placement list per row in document order. Columns still covered by a
    /// cell of an earlier row are filled with continuation placements.
    /// </summary>
    public static List<List<TableCellPlacement>> BuildGrid(SnapshotNode table, int maxLogicalColumns)
    {
        // Rows are flattened across row groups, so index i counts rows over the whole table and
        // row spans can cross group boundaries.
        var rowGroups = new List<SnapshotNode>();
        CollectTableRowGroups(table, rowGroups);

        // Maps an encoded (row, column) pair to the cell that claims it from an earlier row. Only
        // later rows are ever written, never the row being placed.
        var grid = new Dictionary<long, SnapshotNode>();
        var result = new List<List<TableCellPlacement>>(rowGroups.Count);

        for (var i = 0; i < rowGroups.Count; i++)
        {
            var row = new List<TableCellPlacement>();
            // Children of a row that are not TableCell nodes are ignored.
            var explicitCells = new List<SnapshotNode>();

            foreach (var rowGroupCell in rowGroups[i].Children)
            {
                if (rowGroupCell.Kind == TextDocumentNodeKind.TableCell)
                {
                    explicitCells.Add(rowGroupCell);
                }
            }

            var physicalCellIndex = 0;
            var logicalColumn = 0;

            // Past maxLogicalColumns the loop continues only while an earlier span claims the
            // column. New cells therefore always start below the limit, and any leftover cells are
            // dropped.
            while (logicalColumn < maxLogicalColumns || grid.ContainsKey(EncodeKey(i, logicalColumn)))
            {
                if (grid.TryGetValue(EncodeKey(i, logicalColumn), out var active))
                {
                    // Advances by the owning cell's full span. Example: a row-0 cell at column 1
                    // with ColumnSpan 2 and RowSpan 3 yields continuations at column 1 in rows 1
                    // and 2, and those rows' next cells start at column 3.
                    var columnSpan = GetColumnSpan(active);
                    row.Add(new TableCellPlacement(active, logicalColumn, columnSpan, GetRowSpan(active), isContinuation: true));
                    logicalColumn += columnSpan;
                    continue;
                }

                // The row ends once its own cells are used up; no padding placements are added.
                if (physicalCellIndex >= explicitCells.Count)
                {
                    break;
                }

                var newCell = explicitCells[physicalCellIndex++];
                var newCellColumnSpan = GetColumnSpan(newCell);
                var newCellRowSpan = GetRowSpan(newCell);
                row.Add(new TableCellPlacement(newCell, logicalColumn, newCellColumnSpan, newCellRowSpan, isContinuation: false));

                // Row coverage is clipped to the table. Example: RowSpan 10 at row 3 of 5 claims
                // rows 4 only, since the end is 5. The long math avoids int overflow on huge
                // spans.
                var coveredRowEnd = (int)Math.Min((long)i + newCellRowSpan, rowGroups.Count);
                // Column claims are clipped at maxLogicalColumns but always include the start
                // column. Example: with a limit of 4, ColumnSpan 5 at column 2 claims columns 2
                // and 3.
                var coveredColumnEnd = (int)Math.Min((long)logicalColumn + newCellColumnSpan, Math.Max(maxLogicalColumns, logicalColumn + 1));

                // Starts at the next row, because this row's placement was already added above.
                for (var coveredRow = i + 1; coveredRow < coveredRowEnd; coveredRow++)
                {
                    for (var coveredColumn = logicalColumn; coveredColumn < coveredColumnEnd; coveredColumn++)
                    {
                        // Where claims overlap, the later cell overwrites the earlier one.
                        grid[EncodeKey(coveredRow, coveredColumn)] = newCell;
                    }
                }

                // Advances by the unclipped span, so a clipped cell still pushes later cells
                // right.
                logicalColumn += newCellColumnSpan;
            }

            result.Add(row);
        }

        return result;
    }

    /// <summary>
    /// Descends through nested row groups in document order. Children that are neither rows nor row
    /// groups are skipped without descending.
    /// </summary>
    private static void CollectTableRowGroups(SnapshotNode node, List<SnapshotNode> destination)
    {
        foreach (var child in node.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRow)
            {
                destination.Add(child);
            }
            else if (child.Kind == TextDocumentNodeKind.TableRowGroup)
            {
                CollectTableRowGroups(child, destination);
            }
        }
    }

    /// <summary>
    /// A missing, zero or negative span, or a cell that is not a block, reads as 1.
    /// </summary>
    private static int GetColumnSpan(SnapshotNode cell) =>
        cell is BlockSnapshotNode { BlockFormatting.ColumnSpan: int colSpan and > 1 } ? colSpan : 1;

    private static int GetRowSpan(SnapshotNode cell) =>
        cell is BlockSnapshotNode { BlockFormatting.RowSpan: int rowSpan and > 1 } ? rowSpan : 1;

    /// <summary>
    /// Row in the high 32 bits, column in the low 32. The uint cast stops a column from
    /// sign-extending into the row bits. Example: row 2, column 3 gives 0x0000000200000003.
    /// </summary>
    private static long EncodeKey(int rowGroupIndex, int logicalColumn) =>
        ((long)rowGroupIndex << 32) | (uint)logicalColumn;
}
