using System;
using Avalonia.Controls.Documents.Serialization.Authoring;

internal sealed partial class HtmlInlineRenderer
{
    /// <summary>
    /// Opens a formatting scope for the inline HTML tags that have a document equivalent (em, i,
    /// strong, b, u, ins, s, del, strike, sub, sup, mark, code). The scope remembers the tag name so
    /// the matching closing tag can close it. Any other tag returns false and is kept as raw text.
    /// </summary>
    private static bool TryWriteOpeningTag(DocumentSnapshotRenderer renderer, ReadOnlySpan<char> tagName)
    {
        InlineWrapper wrapper;
        if (Is(tagName, "em") || Is(tagName, "i"))
            wrapper = InlineWrapper.Italic;
        else if (Is(tagName, "strong") || Is(tagName, "b"))
            wrapper = InlineWrapper.Bold;
        else if (Is(tagName, "u") || Is(tagName, "ins"))
            wrapper = InlineWrapper.Underline;
        else if (Is(tagName, "sub"))
            wrapper = InlineWrapper.Subscript;
        else if (Is(tagName, "sup"))
            wrapper = InlineWrapper.Superscript;
        else if (Is(tagName, "s") || Is(tagName, "del") || Is(tagName, "strike"))
            wrapper = InlineWrapper.Span(inlineFormatting: new Avalonia.Controls.Documents.TextModel.Formatting.InlineFormatting
            {
                TextDecorations = Avalonia.Controls.Documents.TextModel.Formatting.TextDecorationFlags.Strike
            });
        else if (Is(tagName, "code"))
            wrapper = new InlineWrapper(Avalonia.Controls.Documents.TextModel.MarkdownNodeKinds.CodeInline);
        else
            return false;

        renderer.PushInline(new InlineScope(wrapper.CreateDraft(), tagName.ToString().ToLowerInvariant()));
        return true;
    }

    private static bool Is(ReadOnlySpan<char> tagName, string name)
        => tagName.Equals(name.AsSpan(), StringComparison.OrdinalIgnoreCase);
}
