using System.Collections.Generic;
using System.Text;
using Avalonia.Controls.Documents.Serialization.Snapshot;

internal sealed partial class MarkdownWriter
{
    /// <summary>
    /// Removes the line breaks at the end of raw HTML, which the document text doesn't keep.
    /// </summary>
    private static string StripTrailingNewlines(string text)
        => text.TrimEnd('\r', '\n');

    /// <summary>
    /// Writes a hyperlink as [text](destination "title"); its children give the link text with
    /// their own formatting.
    /// </summary>
    private void AppendHyperlinkInline(StringBuilder sb, SnapshotNode node, bool escapePipe)
    {
        var segments = new List<Segment>();
        ParseInlineSegments(node, 0, segments);
        var text = new StringBuilder();
        GenerateInlineText(segments, text, escapePipe, hardBreaksAsSpaces: true, atLineStart: false);

        string destination;
        string? title;
        if (node is HyperlinkSnapshotNode hyperlink)
        {
            destination = hyperlink.HyperlinkUri;
            title = hyperlink.HyperlinkTitle;
        }
        else
        {
            destination = string.Empty;
            title = null;
        }

        sb.Append('[').Append(text).Append("](");
        sb.Append(FormatLinkDestination(destination, title));
        sb.Append(')');
    }
}

/// <summary>
/// The kind flags the Markdown writer tests, named for what they mean to it.
/// </summary>
internal static class TextDocumentNodeFlags
{
    public const Avalonia.Controls.Documents.TextModel.NodeKindFlags IsBlockNode = Avalonia.Controls.Documents.TextModel.NodeKindFlags.Block;

    public const Avalonia.Controls.Documents.TextModel.NodeKindFlags IsInlineNode = Avalonia.Controls.Documents.TextModel.NodeKindFlags.Inline;
}
