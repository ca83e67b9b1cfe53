using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Finds the table cells at the two ends of a text selection.
/// </summary>
internal static class TableSelectionHelpers
{
    /// <summary>The cells holding the start and the end of <paramref name="selection"/>; null for an end outside a cell.</summary>
    internal static void GetSelectionEndCells(TextDocument document, TextSelection selection, out TableCell? startCell, out TableCell? endCell)
    {
        startCell = TextDocument.FindAncestorOfKind(selection.Start.Node, TextDocumentNodeKind.TableCell)?.Materialize() as TableCell;
        endCell = TextDocument.FindAncestorOfKind(selection.End.Node, TextDocumentNodeKind.TableCell)?.Materialize() as TableCell;
    }
}
