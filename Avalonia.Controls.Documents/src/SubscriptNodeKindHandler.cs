/*
 * Maps the subscript node kind to a new RichSubscript element, while capture and formatting keep
 * the inherited inline behaviour; SubscriptInstance is the shared handler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class SubscriptNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichSubscript();

    internal static readonly SubscriptNodeKindHandler SubscriptInstance = new SubscriptNodeKindHandler();
}
