/*
 * Maps the span node kind to a new RichSpan element, while capture and formatting use the
 * inherited inline behaviour; SpanInstance is the shared handler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class SpanNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichSpan();

    internal static readonly SpanNodeKindHandler SpanInstance = new SpanNodeKindHandler();
}
