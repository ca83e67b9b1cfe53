/*
 * Maps the run node kind to a RichRun element and captures runs as RunSnapshotNode instances,
 * while formatting application stays inherited.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class RunNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichRun();

    protected override SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot)
    {
        // The element and earlier snapshot are not read here, because the base CaptureSnapshot has
        // already merged both into inlineFormatting and textElementFormatting; the kind argument
        // is not passed on.
        return new RunSnapshotNode(startOffset, length, inlineFormatting, children, textElementFormatting);
    }

    internal static readonly RunNodeKindHandler RunInstance = new RunNodeKindHandler();
}
