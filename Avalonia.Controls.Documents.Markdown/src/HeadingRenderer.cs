using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Renders heading blocks as heading containers with the heading level preserved as custom data.
/// </summary>
internal sealed class HeadingRenderer : ObjectRenderer<HeadingBlock>
{
    /// <summary>
    /// The heading is a container that holds one paragraph for its inline text. Its level, 1 to 6,
    /// is stored as custom data.
    /// </summary>
    protected override void Write(DocumentSnapshotRenderer renderer, HeadingBlock obj)
    {
        renderer.SnapshotBuilder.StartContainer(MarkdownNodeKinds.Heading);
        renderer.SnapshotBuilder.SetContainerCustomData(obj.Level);

        // The paragraph must be opened before the inlines are written so that they have somewhere
        // to go.
        renderer.SnapshotBuilder.AddParagraph();
        renderer.WriteLeafInlines(obj);

        renderer.SnapshotBuilder.EndContainer();
    }
}
