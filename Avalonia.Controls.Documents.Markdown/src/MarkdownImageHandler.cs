using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Images from Markdown are handled as images, made as <see cref="MarkdownImage"/>.
/// </summary>
internal sealed class MarkdownImageHandler : ImageNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new MarkdownImage();
}
