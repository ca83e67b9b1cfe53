using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Renders block quotes as quote containers using the shared document snapshot builder.
/// </summary>
internal sealed class QuoteRenderer : ObjectRenderer<QuoteBlock>
{
    protected override void Write(DocumentSnapshotRenderer renderer, QuoteBlock obj)
    {
        // Child blocks must be written between start and end so they nest inside the quote.
        renderer.SnapshotBuilder.StartContainer(MarkdownNodeKinds.QuoteBlock);
        renderer.WriteChildren(obj);
        renderer.SnapshotBuilder.EndContainer();
    }
}
