/*
 * Handles the code block node kind. Language id and info arguments travel through the snapshot as
 * one space-separated string in CustomData. Capture joins them, and formatting splits them at the
 * first space.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class CodeBlockKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownCodeBlock();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
    {
        if (element is MarkdownCodeBlock codeBlock)
            return new CodeBlockNode(codeBlock);
        // Elements other than MarkdownCodeBlock are treated as paragraphs; the cast throws if one
        // is not a Paragraph.
        return new ParagraphNode((Paragraph)element);
    }

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        if (element is MarkdownCodeBlock md)
            node.CustomData = JoinInfo(md.LanguageId, md.InfoArguments);
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("codeBlock");
        // When CustomData is not a string, LanguageId and InfoArguments stay as they were. For
        // example, "csharp title=a b" yields LanguageId "csharp" and InfoArguments "title=a b". A
        // bare "csharp" yields InfoArguments null.
        if (element is MarkdownCodeBlock md && node.CustomData is string info)
        {
            var index = info.IndexOf(' ');
            md.LanguageId = index < 0 ? info : info[..index];
            md.InfoArguments = index < 0 ? null : info[(index + 1)..];
        }
    }

    /// <summary>
    /// Null or empty language drops the arguments as well: (null, "x") gives null, ("py", null)
    /// gives "py", and ("py", "x") gives "py x".
    /// </summary>
    private static string? JoinInfo(string? languageId, string? arguments)
    {
        if (string.IsNullOrEmpty(languageId))
            return null;
        return string.IsNullOrEmpty(arguments)
            ? languageId
            : languageId + " " + arguments;
    }
}
