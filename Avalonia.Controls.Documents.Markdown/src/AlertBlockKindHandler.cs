/*
 * Handles the alert block node kind in the text model, using MarkdownAlertBlock as the element and
 * AlertBlockNode as its document node. Capturing a snapshot copies the element's alert kind
 * string, unchanged, into the node's CustomData. Applying formatting reads that string back onto
 * the element and turns it into style classes. The classes use a lowercase form of the kind, and
 * any kind outside the known set also gets the fallback class.
 */
using System.Globalization;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Handlers;

internal sealed class AlertBlockKindHandler : BlockNodeKindHandler
{
    /// <summary>
    /// Entries are lowercase so they can be compared directly with the normalized kind in
    /// ApplyFormatting.
    /// </summary>
    private static readonly string[] KnownKinds = ["note", "tip", "important", "warning", "caution"];
    private const string FallbackKind = "note";

    public override RichTextElement CreateElement(TextDocumentNodeKind kind)
        => new MarkdownAlertBlock();

    public override DocumentNode? CreateDocumentNode(RichTextElement element)
        => new AlertBlockNode((MarkdownAlertBlock)element);

    public override SnapshotNode CaptureSnapshot(
        TextDocumentNodeKind kind,
        int start,
        int end,
        RichTextElement element,
        SnapshotNode? baselineSnapshot,
        SnapshotNodeChildren children)
    {
        var node = base.CaptureSnapshot(kind, start, end, element, baselineSnapshot, children);
        // A null AlertKind leaves CustomData as the base capture set it.
        if (element is MarkdownAlertBlock { AlertKind: { } alertKind })
            node.CustomData = alertKind;
        return node;
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode node)
    {
        base.ApplyFormatting(element, node);
        element.Classes.Add("alertBlock");
        // The `is var` pattern always matches; it only names the lowercased kind. For example,
        // "WARNING" gives the classes "alertBlock" and "warning", while "Custom" gives
        // "alertBlock", "custom" and "note".
        if (node.CustomData is string alertKind &&
            alertKind.ToLower(CultureInfo.InvariantCulture) is var normalized)
        {
            element.Classes.Add(normalized);
            if (Array.IndexOf(KnownKinds, normalized) < 0)
                element.Classes.Add(FallbackKind);

            // The element keeps the original casing, so a later capture stores the same string
            // that was read.
            if (element is MarkdownAlertBlock alert)
                alert.AlertKind = alertKind;
        }
    }
}
