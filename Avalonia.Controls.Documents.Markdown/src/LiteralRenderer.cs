/*
 * Copies a literal's source slice to the renderer through WriteSlice, passing the Content field by
 * reference.
 */
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders literal inline text.
/// </summary>
internal sealed class LiteralRenderer : ObjectRenderer<LiteralInline>
{
    protected override void Write(DocumentSnapshotRenderer renderer, LiteralInline obj)
    {
        renderer.WriteSlice(ref obj.Content);
    }
}
