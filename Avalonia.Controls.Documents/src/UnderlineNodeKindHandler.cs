/*
 * Maps underline nodes to elements through the shared Instance. CreateElement ignores kind and
 * returns a new RichUnderline on every call.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class UnderlineNodeKindHandler: InlineNodeKindHandler
{
    internal static readonly UnderlineNodeKindHandler Instance = new UnderlineNodeKindHandler();

    public override RichTextElement? CreateElement(TextDocumentNodeKind kind)
        =>  new RichUnderline();
}
