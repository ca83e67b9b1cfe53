/*
 * Inline code is a plain RichSpan marked with the "code" class; its look comes entirely from
 * styles, and no extra snapshot data is kept.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class CodeInlineKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new RichSpan();

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("code");
    }
}
