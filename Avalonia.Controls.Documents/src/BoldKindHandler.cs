/*
 * Inline handler that turns its node kind into a new RichBold element, shared through the static
 * Instance.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class BoldKindHandler : InlineNodeKindHandler
{
    internal static readonly BoldKindHandler Instance = new();

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
    {
        return new RichBold();
    }
}
