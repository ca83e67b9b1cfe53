/*
 * Maps the italic node kind to a new RichItalic element, while snapshot capture and formatting use
 * the inherited inline behaviour unchanged; ItalicInstance is the shared handler.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class ItalicNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichItalic();

    internal static readonly ItalicNodeKindHandler ItalicInstance = new ItalicNodeKindHandler();
}
