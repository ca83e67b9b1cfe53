using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

/// <summary>
/// ContainerNode that is used to render a TableRow.
/// Arranges cell nodes at x-offsets from the parent table's column widths,
/// ensuring column alignment regardless of per-row wrapping differences.
/// </summary>
internal class RowNode : ContainerNode
{
    private readonly TableRow _tableRow;
    private double _verticalOffset;

    /// <summary>
    /// Underlying TableRow for this node.
    /// </summary>
    public TableRow Row => _tableRow;

    /// <summary>
    /// Initializes a new instance of the <see cref="RowNode"/> class.
    /// </summary>
    public RowNode(TableRow tableRow) : base(tableRow)
    {
        _tableRow = tableRow;
    }

    /// <summary>
    /// Gets the table layout node that holds this row if it exists, null otherwise.
    /// </summary>
    public TableLayoutNode? Table => ParentNode?.ParentNode as TableLayoutNode;

    /// <inheritdoc />
    internal override bool IsLayoutTransparent => true;

    /// <summary>
    /// Resets the accumulated vertical offset of this row.
    /// </summary>
    internal void ResetHeight() => _verticalOffset = 0;

    /// <summary>
    /// Sets the accumulated vertical offset for this row and triggers re-measurement.
    /// </summary>
    /// <param name="verticalOffset">Vertical offset of this row.</param>
    /// <param name="constraint">Available size for measuring this row.</param>
    internal void ApplyHeight(double verticalOffset, Size constraint)
    {
        // The offset is stored before the remeasure, so Measure sees the new value.
        // InvalidateMeasure forces the pass even when the constraint is unchanged.
        _verticalOffset = verticalOffset;
        InvalidateMeasure();
        Measure(constraint);
    }

    /// <inheritdoc />
    public override void Render(DrawingContext context)
    {
        // TableRow does not render anything by itself.
    }

    /// <summary>
    /// Arranges cell nodes at x positions from the parent table's column offsets,
    /// so that every cell aligns with the shared column grid. This handles merged cells
    /// and any per-row variation in node widths caused by differing text wrapping.
    /// </summary>
    /// <summary>
    /// Each cell is measured at the width of the columns it spans. The row is as tall as its
    /// tallest cell that spans no other row, or as the height the table gave it, if larger.
    /// </summary>
    protected override Size MeasureContent(Size availableSize)
    {
        TableLayoutNode? table = Table;
        double width = 0;
        double height = 0;

        foreach (var child in ChildNodes)
        {
            var cellNode = (TableCellNode)child;
            double cellWidth = table is null ? availableSize.Width : GetNodeSpanWidth(table, cellNode);
            cellNode.Measure(new Size(cellWidth, double.PositiveInfinity));
            width += cellWidth;
            if (table is null || !IsRowSpan(table, cellNode))
                height = Math.Max(height, cellNode.DesiredSize.Height);
        }

        return new Size(width, Math.Max(height, _verticalOffset));
    }

    protected override void ArrangeContent(Rect finalRect)
    {
        // Table is only found when this row sits two levels below a TableLayoutNode. Without it
        // there are no column offsets, so nothing is arranged.
        TableLayoutNode? table = Table;
        if (table == null)
        {
            return;
        }

        IReadOnlyList<DocumentNode> childNodes = ChildNodes;
        double[] colOffsets = table.ColumnOffsets;

        for (int i = 0; i < childNodes.Count; i++)
        {
            // This cast assumes that every child of a row is a TableCellNode, and it throws
            // otherwise.
            TableCellNode cellNode = (TableCellNode)childNodes[i];
            TableLayoutNode.CellPlacement entry;

            // A cell with no placement, or a grid with fewer than two offsets, is left at its
            // previous arrangement rather than guessed.
            if (!table.TryGetCellPlacement(cellNode.Cell, out entry) || colOffsets.Length <= 1)
            {
                continue;
            }

            // Both indices are clamped to the last offset, so a span past the grid's edge stops at
            // the table's right edge. With offsets {0, 100, 250} and Column 1, ColumnSpan 5, the
            // cell gets x 100 and width 150.
            int startIdx = Math.Min(entry.Column, colOffsets.Length - 1);
            int endIdx = Math.Min(entry.Column + entry.ColumnSpan, colOffsets.Length - 1);
            double nodeX = finalRect.X + colOffsets[startIdx];
            double nodeWidth = colOffsets[endIdx] - colOffsets[startIdx];

            // A row-spanning cell takes the combined height of its rows from the table. A value of
            // zero or below falls back to this row's height.
            double nodeHeight = entry.RowSpan > 1
                ? table.GetRowsHeight(entry.Row, entry.RowSpan)
                : finalRect.Height;
            if (nodeHeight <= 0)
            {
                nodeHeight = finalRect.Height;
            }

            if (cellNode.IsVisible)
            {
                cellNode.Arrange(new Rect(
                    nodeX,
                    finalRect.Y,
                    nodeWidth,
                    Math.Max(nodeHeight, cellNode.DesiredSize.Height)));
            }
        }
    }

    private static bool IsRowSpan(TableLayoutNode table, TableCellNode node)
    {
        TableLayoutNode.CellPlacement entry;
        return table.TryGetCellPlacement(node.Cell, out entry) && entry.RowSpan > 1;
    }

    /// <summary>
    /// This uses the same clamped width formula as ArrangeContent and returns 0 when there is no
    /// grid or placement.
    /// </summary>
    private static double GetNodeSpanWidth(TableLayoutNode table, TableCellNode node)
    {
        double[] colOffsets = table.ColumnOffsets;
        if (colOffsets.Length <= 1)
        {
            return 0;
        }

        TableLayoutNode.CellPlacement entry;
        if (!table.TryGetCellPlacement(node.Cell, out entry))
        {
            return 0;
        }

        int startIdx = Math.Min(entry.Column, colOffsets.Length - 1);
        int endIdx = Math.Min(entry.Column + entry.ColumnSpan, colOffsets.Length - 1);
        return colOffsets[endIdx] - colOffsets[startIdx];
    }

    /// <inheritdoc />
    protected override IEnumerable<RichTextElement> GetEnumerable() => Row.Cells;
}
