using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Intentionally drops block HTML so rendered documents never preserve active content.
/// </summary>
internal sealed class HtmlBlockRenderer : ObjectRenderer<HtmlBlock>
{
    /// <summary>
    /// It writes nothing, so the source HTML leaves no trace in the output.
    /// </summary>
    protected override void Write(DocumentSnapshotRenderer renderer, HtmlBlock obj)
    {
        // Raw HTML is unsafe in native text content, so block HTML is dropped.
    }
}
