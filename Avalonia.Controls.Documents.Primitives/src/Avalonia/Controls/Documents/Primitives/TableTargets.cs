using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Resolves what the editor's block, list, table and image actions act on: the elements the
/// selection touches, the table parts at the caret, and the toolbar areas that apply there.
/// </summary>
internal static class TableTargets
{
    /// <summary>The block of the caret, and the block inside a table cell that holds it, if any.</summary>
    internal sealed record BlockTarget(TextNode Block, TextNode? TableCell);

    /// <summary>
    /// The nodes of <paramref name="kind"/> the selection stands in or overlaps, in document order:
    /// a collapsed caret takes the nodes around it, a range every node it overlaps.
    /// </summary>
    private static List<TextNode> NodesOfKind(ITextEditorHost host, TextDocumentNodeKind kind)
    {
        var nodes = new List<TextNode>();
        if (host.TextDocument is not { } document || host.Selection is not { } selection)
            return nodes;

        if (selection.IsEmpty)
        {
            if (TextDocument.FindAncestorOfKind(selection.CaretPosition.Node, kind) is { } around)
                nodes.Add(around);
            return nodes;
        }

        var start = selection.Start.Offset;
        var end = selection.End.Offset;
        foreach (var node in document.EnumerateNodes())
        {
            if (node.Kind == kind && node.AbsoluteOffset < end && start < node.AbsoluteEndOffset)
                nodes.Add(node);
        }

        return nodes;
    }

    private static RichTextElement[] Materialize(List<TextNode> nodes) =>
        nodes.Select(node => node.Materialize()).OfType<RichTextElement>().ToArray();

    private static TextNode? CaretAncestor(ITextEditorHost host, TextDocumentNodeKind kind) =>
        host.Selection is { } selection ? TextDocument.FindAncestorOfKind(selection.CaretPosition.Node, kind) : null;

    /// <summary>The selected table cells, or else the paragraphs the selection touches.</summary>
    internal static RichTextElement[] GetTargets(ITextEditorHost host) =>
        host.Selection?.CellSelection is { Count: > 0 } cells
            ? cells.ToArray<RichTextElement>()
            : Materialize(NodesOfKind(host, TextDocumentNodeKind.Paragraph));

    /// <summary>
    /// The selected table cells, or else the elements of <paramref name="kind"/> the selection
    /// touches, or else its paragraphs.
    /// </summary>
    internal static RichTextElement[] ResolveTargetElements(ITextEditorHost host, TextDocumentNodeKind kind)
    {
        if (host.Selection?.CellSelection is { Count: > 0 } cells)
            return cells.ToArray<RichTextElement>();

        var elements = Materialize(NodesOfKind(host, kind));
        return elements.Length > 0 ? elements : GetTargets(host);
    }

    internal static RichTextElement[] GetContainersOfKind(ITextEditorHost host, TextDocumentNodeKind kind) =>
        ResolveTargetElements(host, kind);

    /// <summary>Whether a block action has something to act on.</summary>
    internal static bool BlockSelectionOrContainer(ITextEditorHost host) => GetTargets(host).Length > 0;

    /// <summary>
    /// The editor keeps its selection while a toolbar has focus, so no selection is ever saved
    /// aside and there is nothing to bring back.
    /// </summary>
    internal static bool RestoreSavedSelectionIfNeeded(ITextEditorHost host) => false;

    internal static RichTextElement? GetTargetBlock(ITextEditorHost host) => GetTargets(host).FirstOrDefault();

    internal static Table? GetTargetTable(ITextEditorHost host) =>
        host.Selection?.CellSelection is { Count: > 0 } cells
            ? TextDocument.FindAncestorOfKind(cells[0].Model, TextDocumentNodeKind.Table)?.Materialize() as Table
            : CaretAncestor(host, TextDocumentNodeKind.Table)?.Materialize() as Table;

    /// <summary>The table both ends of the selection lie in, or null.</summary>
    internal static Table? GetSelectedTable(ITextEditorHost host)
    {
        if (host.Selection is not { } selection)
            return null;

        var table = TextDocument.FindAncestorOfKind(selection.Start.Node, TextDocumentNodeKind.Table);
        return table != null && ReferenceEquals(table, TextDocument.FindAncestorOfKind(selection.End.Node, TextDocumentNodeKind.Table))
            ? table.Materialize() as Table
            : null;
    }

    /// <summary>The node of the first selected cell, or of the cell holding the caret.</summary>
    internal static TextNode? GetTargetCellNode(ITextEditorHost host) =>
        host.Selection?.CellSelection is { Count: > 0 } cells ? cells[0].Model : CaretAncestor(host, TextDocumentNodeKind.TableCell);

    internal static TableCell? GetTargetCell(ITextEditorHost host) => GetTargetCellNode(host)?.Materialize() as TableCell;

    internal static TableRow? GetTargetRow(ITextEditorHost host) =>
        GetTargetCellNode(host) is { } cell ? TextDocument.FindAncestorOfKind(cell, TextDocumentNodeKind.TableRow)?.Materialize() as TableRow : null;

    /// <summary>The column index of the target cell, or null outside a table.</summary>
    internal static int? GetColumn(ITextEditorHost host) => GetTargetCellNode(host) is { } cell ? TextDocument.GetCellColumnIndex(cell) : null;

    /// <summary>The image the selection starts at, or the one just before the caret.</summary>
    internal static RichImage? GetTargetImage(ITextEditorHost host)
    {
        if (host.TextDocument is not { } document || host.Selection is not { } selection)
            return null;

        var offset = selection.Start.Offset;
        var node = document.GetNodeAt(offset);
        if (node?.Kind != TextDocumentNodeKind.Image && selection.IsEmpty && offset > 0)
            node = document.GetNodeAt(offset - 1);

        return node?.Kind == TextDocumentNodeKind.Image ? node.Materialize() as RichImage : null;
    }

    /// <summary>Whether a list can be switched on or off here.</summary>
    internal static bool CanToggleList(ITextEditorHost host) => !host.IsReadOnly && host.TextDocument != null && host.Selection != null;

    /// <summary>Whether the selection touches any paragraph to put in or take out of a list.</summary>
    internal static bool HasTargetParagraphs(ITextEditorHost host) => ResolveTargetElements(host, TextDocumentNodeKind.Paragraph).Length > 0;

    /// <summary>
    /// The block holding the caret; inside a table cell, also the block of that cell the caret is
    /// in, after which a nested table goes.
    /// </summary>
    internal static BlockTarget? GetBlock(ITextEditorHost host)
    {
        if (host.Selection is not { } selection)
            return null;

        var node = selection.CaretPosition.Node;
        var block = node;
        while (block != null && (block.Kind.Flags & NodeKindFlags.Block) == 0)
            block = block.Parent;
        if (block == null)
            return null;

        TextNode? inCell = null;
        for (var current = block; current?.Parent is { } parent; current = parent)
        {
            if (parent.Kind == TextDocumentNodeKind.TableCell)
            {
                inCell = current;
                break;
            }
        }

        return new BlockTarget(block, inCell);
    }

    /// <summary>The element the editor's context adorner marks: the table at the caret, or else its block.</summary>
    internal static RichTextElement? Resolve(ITextEditorHost host) =>
        (RichTextElement?)GetTargetTable(host) ?? host.Selection?.GetContainingBlock();

    /// <summary>The toolbar areas that apply at the selection.</summary>
    internal static ToolbarTargetAreas GetTargetAreas(ITextEditorHost host)
    {
        var areas = ToolbarTargetAreas.Text | ToolbarTargetAreas.Block;
        if (GetTargetTable(host) != null)
            areas |= ToolbarTargetAreas.Table;
        if (host.Selection?.CellSelection is { Count: > 0 })
            areas |= ToolbarTargetAreas.TableCells;
        if (CaretAncestor(host, TextDocumentNodeKind.List) != null)
            areas |= ToolbarTargetAreas.List;
        if (GetTargetImage(host) != null)
            areas |= ToolbarTargetAreas.Image;
        if (host.ActiveDocument is { } active)
            areas |= active.IsFootnoteDocument ? ToolbarTargetAreas.Footnote : ToolbarTargetAreas.PageBand;
        return areas;
    }
}
