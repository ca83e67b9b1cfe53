using Avalonia.Controls.Documents.Serialization.Authoring;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders hard and soft line breaks using the document model's native line-break inline.
/// </summary>
internal sealed class LineBreakRenderer : ObjectRenderer<LineBreakInline>
{
    /// <summary>
    /// A soft break becomes a single space, so wrapped source lines join into one line.
    /// </summary>
    protected override void Write(DocumentSnapshotRenderer renderer, LineBreakInline obj)
    {
        if (obj.IsHard)
        {
            renderer.AddInline(new LineBreakInlineDraft(isHard: true));
            return;
        }

        renderer.WriteText(" ");
    }
}
