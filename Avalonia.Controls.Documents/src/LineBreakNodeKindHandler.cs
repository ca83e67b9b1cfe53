/*
 * Maps the line-break node kind to a new RichLineBreak element, while capture and formatting keep
 * the inherited inline behaviour; LineBreakInstance is the shared handler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class LineBreakNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichLineBreak();

    internal static readonly LineBreakNodeKindHandler LineBreakInstance = new LineBreakNodeKindHandler();
}
