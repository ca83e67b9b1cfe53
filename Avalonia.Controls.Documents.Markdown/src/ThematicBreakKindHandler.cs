/*
 * Thematic breaks are BlockUIContainers whose child is a Rectangle, so the "thematicBreak" style
 * decides how the rule looks.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class ThematicBreakKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new BlockUIContainer();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
        => new ThematicBreakNode((BlockUIContainer)element);

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("thematicBreak");
        // A Rectangle is only created when there is no child, so formatting the same container
        // again keeps its existing child.
        if (element is BlockUIContainer { Child: null } container)
        {
            container.Child = new Avalonia.Controls.Shapes.Rectangle();
        }
    }
}
