using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives.Components;

public sealed partial class TextEditorKeyboard
{
    /// <summary>
    /// Moves between table cells: Tab to the start of the next cell, and Backspace or Shift+Tab at
    /// the start of a cell to the end of the previous one, so the cells are never merged. False
    /// outside a table, where the key does its usual work.
    /// </summary>
    private bool TryDeleteTableSelection(DeleteDirection direction, bool backward)
    {
        if (Selection.CellSelection is { Count: > 0 } || !Selection.IsEmpty)
            return false;

        var caret = Selection.CaretPosition;
        if (FindEnclosingTableCell(caret.Node) is not { } cell)
            return false;

        if (backward)
        {
            if (caret.Offset > cell.AbsoluteOffset)
                return false;

            // At the first cell of a table the key is still taken, so the cell is not merged with
            // the text before the table.
            var previous = cell.AbsoluteOffset > 0 ? TextSource.CreatePointer(cell.AbsoluteOffset - 1, LogicalDirection.Backward) : null;
            if (previous is not null && FindEnclosingTableCell(previous.Node) is not null)
                Selection.MoveTo(previous, false);
            return true;
        }

        var next = cell.AbsoluteEndOffset < TextSource.Length ? TextSource.CreatePointer(cell.AbsoluteEndOffset, LogicalDirection.Forward) : null;
        if (next is null || FindEnclosingTableCell(next.Node) is null)
            return false;

        Selection.MoveTo(next, false);
        return true;
    }

    /// <summary>
    /// Deletes one character at the caret; at the edge of a table cell the caret steps out of the
    /// cell instead, so its neighbour is not merged into it.
    /// </summary>
    private void DeleteAtCaret(LogicalDirection direction)
    {
        var position = Selection.CaretPosition;
        if (FindEnclosingTableCell(position.Node) is { } cell
            && (direction == LogicalDirection.Backward ? position.Offset <= cell.AbsoluteOffset : position.Offset >= cell.AbsoluteEndOffset)
            && TryMoveOutOfTableCell(position, direction))
            return;

        DeleteSingleUnit(position, direction);
    }

    /// <summary>
    /// True when the two ends of a selection lie in different table cells, or one in a table and
    /// one outside it; <paramref name="collapsed"/> is then the start, where the caret goes.
    /// </summary>
    private static bool TryGetTableSelectionBoundaryRange(TextPointer start, TextPointer end, out TextPointer collapsed)
    {
        collapsed = start;
        return !ReferenceEquals(FindEnclosingTableCell(start.Node), FindEnclosingTableCell(end.Node));
    }

    private static TextNode? FindEnclosingTableCell(TextNode? node)
    {
        for (; node is not null; node = node.Parent)
        {
            if (IsTableCellKind(node.Kind))
                return node;
        }

        return null;
    }
}
