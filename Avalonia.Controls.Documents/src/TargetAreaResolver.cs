/*
 * Classifies a document node into toolbar target areas for adorner filtering. A nested document
 * node gets exactly one area: Footnote when it holds a footnote, PageBand otherwise. Every other
 * node gets Block, plus Table or List for each such element found from its own element up through
 * all its parents. For example, a list inside a table yields Block, Table and List.
 */
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

internal static class TargetAreaResolver
{
    public static ToolbarTargetAreas GetTargetAreas(DocumentNode node)
    {
        if (node is NestedDocumentNode nestedNode)
        {
            return nestedNode.Document is Footnote ? ToolbarTargetAreas.Footnote : ToolbarTargetAreas.PageBand;
        }

        var area = ToolbarTargetAreas.Block;
        StyledElement? element = node.Element;
        while (element != null)
        {
            if (element is Table)
            {
                area |= ToolbarTargetAreas.Table;
            }
            else if (element is List)
            {
                area |= ToolbarTargetAreas.List;
            }

            element = element.Parent;
        }

        return area;
    }
}
