using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Renders paragraph blocks as safe document paragraphs with inline text and line breaks.
/// </summary>
internal sealed class ParagraphRenderer : ObjectRenderer<ParagraphBlock>
{
    protected override void Write(DocumentSnapshotRenderer renderer, ParagraphBlock obj)
    {
        // Each paragraph opens a new one in the snapshot before its inlines are written.
        renderer.SnapshotBuilder.AddParagraph();
        renderer.WriteLeafInlines(obj);
    }
}
