using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders decoded HTML entities as plain text.
/// </summary>
internal sealed class HtmlEntityRenderer : ObjectRenderer<HtmlEntityInline>
{
    /// <summary>
    /// The entity's decoded text is written, never the raw "&amp;name;" source.
    /// </summary>
    protected override void Write(DocumentSnapshotRenderer renderer, HtmlEntityInline obj)
    {
        var transcoded = obj.Transcoded;
        renderer.WriteSlice(ref transcoded);
    }
}
