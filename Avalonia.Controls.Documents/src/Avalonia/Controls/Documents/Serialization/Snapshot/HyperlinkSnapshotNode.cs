/*
 * Inline snapshot node whose kind is fixed to Hyperlink. Beyond the inline formatting and
 * children, it stores a required URI and an optional title.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class HyperlinkSnapshotNode : InlineSnapshotNode
{
    internal HyperlinkSnapshotNode(
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        SnapshotNodeChildren children,
        string hyperlinkUri,
        string? hyperlinkTitle = null,
        TextElementFormatting textElementFormatting = default)
        : base(TextDocumentNodeKind.Hyperlink, startOffset, length, inlineFormatting,
            children, textElementFormatting)
    {
        // A null URI throws ArgumentNullException, so HyperlinkUri is never null, while the title
        // may stay null.
        HyperlinkUri = hyperlinkUri ?? throw new ArgumentNullException(nameof(hyperlinkUri));
        HyperlinkTitle = hyperlinkTitle;
    }

    public string HyperlinkUri { get; }
    public string? HyperlinkTitle { get; }
}
