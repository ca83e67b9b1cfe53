using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders leftover delimiter runs by writing their children directly.
/// </summary>
internal sealed class DelimiterRenderer : ObjectRenderer<DelimiterInline>
{
    /// <summary>
    /// The delimiters themselves are dropped and only what they enclose is written.
    /// </summary>
    protected override void Write(DocumentSnapshotRenderer renderer, DelimiterInline obj)
    {
        renderer.WriteChildren(obj);
    }
}
