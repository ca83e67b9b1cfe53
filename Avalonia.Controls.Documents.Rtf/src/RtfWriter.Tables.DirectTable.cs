/*
 * Writes one table as RTF. Row nodes are gathered from the table's own children and from row
 * groups inside it. When the table formatting lists no columns, the widest row's cell count sets
 * the column count. Column edges and a cell grid are built for that count before any row is
 * written, and each row then gets its own grid row and the shared formatting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

internal sealed partial class RtfWriter
{
    private void WriteDirectTable(
        DocumentSnapshot documentSnapshot,
        SnapshotNode node,
        ref RunState prevFmt,
        ref bool isFirstItem)
    {
        var tableNode = node as TableSnapshotNode;
        var rows = new List<SnapshotNode>();
        int maxCells = 0;
        // Rows keep child order. Example: a group with rows of 3 and 2 cells, followed by a direct
        // row of 4 cells, gives three rows and maxCells 4.
        foreach (SnapshotNode child in node.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRowGroup)
            {
                foreach (SnapshotNode row in child.Children)
                {
                    if (row.Kind == TextDocumentNodeKind.TableRow)
                    {
                        rows.Add(row);
                        int colCount = row.Children.Count(c => c.Kind == TextDocumentNodeKind.TableCell);
                        maxCells = Math.Max(maxCells, colCount);
                    }
                }
                continue;
            }

            if (child.Kind == TextDocumentNodeKind.TableRow)
            {
                rows.Add(child);
                int colCount = child.Children.Count(c => c.Kind == TextDocumentNodeKind.TableCell);
                maxCells = Math.Max(maxCells, colCount);
            }
        }

        // A table with no rows, or whose rows have no cells, writes nothing and leaves isFirstItem
        // unchanged.
        if (rows.Count == 0 || maxCells == 0)
        {
            return;
        }

        if (!isFirstItem)
        {
            _writer.Write("\\par ");
        }
        isFirstItem = false;

        int numColumns = tableNode is not null && tableNode.TableFormatting.Columns is { Length: > 0 } columns
            ? columns.Length
            : 0;
        if (numColumns <= 0)
        {
            numColumns = maxCells;
        }

        int[] columnEdges = ResolveTableColumnEdges(documentSnapshot, node, tableNode, numColumns);
        List<List<TableCellSlot>> grid = TableGridBuilder.BuildGrid(node, numColumns);
        WriteTableColumnsMetadata(node, tableNode);
        WriteTableMarginMetadata(tableNode);

        for (int r = 0; r < rows.Count; r++)
        {
            List<TableCellSlot> rowCells = r < grid.Count ? grid[r] : new List<TableCellSlot>();
            WriteTableRow(
                documentSnapshot,
                rows[r],
                r,
                rows.Count,
                tableNode?.BlockFormatting,
                columnEdges,
                rowCells,
                ref prevFmt,
                ref isFirstItem);
        }

        // Reset so that the block after the table writes no leading \par.
        isFirstItem = true;
    }
}
