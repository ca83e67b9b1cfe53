using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// Shades the table cells of the editor's cell selection, which the text highlight leaves out.
/// </summary>
public sealed class SelectionAdorner(RichTextEditor editor) : BlockAdorner
{
    public override ToolbarTargetAreas TargetAreas => ToolbarTargetAreas.TableCells | ToolbarTargetAreas.Table;

    public override bool ShouldRender(DocumentNodes.DocumentNode node) =>
        node.Element is TableCell cell && editor.Selection?.CellSelection is { } cells && Contains(cells, cell);

    /// <summary>Cells are shaded like selected text: the selection brush at half opacity.</summary>
    public override void Render(DrawingContext context, DocumentNodes.DocumentNode node, Rect blockBounds)
    {
        using (context.PushOpacity(0.5))
            context.FillRectangle(editor.SelectionBrush ?? Brushes.LightBlue, blockBounds);
    }

    private static bool Contains(System.Collections.Generic.IReadOnlyList<TableCell> cells, TableCell cell)
    {
        foreach (var selected in cells)
        {
            if (ReferenceEquals(selected, cell))
                return true;
        }

        return false;
    }
}
