/*
 * Handles page number fields, storing the field kind in a PageNumberFieldSnapshotNode during
 * capture and writing it back to the RichPageNumberField during apply, after the inherited text
 * and inline formatting.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class PageNumberFieldNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichPageNumberField();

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
        // Precedence: the live field's Kind, then the earlier snapshot's FieldKind, then
        // CurrentPage when neither exists.
        var fieldKind = element is RichPageNumberField field
            ? field.Kind
            : (deferredSnapshot is PageNumberFieldSnapshotNode { FieldKind: var deferredKind }
                ? deferredKind
                : PageNumberFieldKind.CurrentPage);

        // The inlineFormatting argument is not passed to this node; only text element formatting
        // and the field kind are stored.
        return new PageNumberFieldSnapshotNode(
            kind,
            startOffset,
            length,
            children,
            fieldKind,
            textElementFormatting);
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode snapshotNode)
    {
        // Base formatting runs first, and Kind is set only when both the element and the snapshot
        // are page-field types.
        base.ApplyFormatting(element, snapshotNode);

        if (element is RichPageNumberField field && snapshotNode is PageNumberFieldSnapshotNode pageField)
        {
            field.Kind = pageField.FieldKind;
        }
    }

    internal static readonly PageNumberFieldNodeKindHandler PageNumberFieldInstance = new PageNumberFieldNodeKindHandler();
}
