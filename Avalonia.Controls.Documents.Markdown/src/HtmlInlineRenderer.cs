/*
 * Turns each inline HTML token into document nodes without keeping it as markup. Variants of br
 * become hard line breaks. A closing tag tries to pop a matching inline scope from the renderer,
 * and an opening tag goes to TryWriteOpeningTag. Tokens that are too short, have no name, or that
 * those helpers reject become a custom HtmlInline node holding the raw tag text.
 */
using System;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders inline HTML as safe custom line breaks, custom text, or hyperlink wrappers.
/// </summary>
internal sealed partial class HtmlInlineRenderer : ObjectRenderer<HtmlInline>
{
    protected override void Write(DocumentSnapshotRenderer renderer, HtmlInline obj)
    {
        ReadOnlySpan<char> tag = obj.Tag.AsSpan().Trim();
        // Every HTML inline token starts with '<'. With at least one character
        // of tag-name data, the minimum length is an opening or closing pair.
        if (tag.Length < 3)
        {
            writeCustomNode(renderer, obj);
            return;
        }

        // Break tags are checked before the closing-tag test; a token such as </br> does not match
        // here and goes to the closing path.
        if (TryWriteBreakTag(renderer, tag))
        {
            return;
        }

        var isClosingTag = tag.Length > 2 && tag[1] == '/';
        var tagName = GetTagName(tag, isClosingTag);
        if (tagName.IsEmpty)
        {
            writeCustomNode(renderer, obj);
            return;
        }

        if (isClosingTag)
        {
            if (!TryWriteClosingTag(renderer, tagName))
            {
                writeCustomNode(renderer, obj);
            }
        }
        else if (!TryWriteOpeningTag(renderer, tagName))
        {
            writeCustomNode(renderer, obj);
        }
    }

    /// <summary>
    /// An empty or null tag adds nothing at all, not even a custom node.
    /// </summary>
    private static void writeCustomNode(DocumentSnapshotRenderer renderer, HtmlInline inline)
    {
        if (string.IsNullOrEmpty(inline.Tag))
        {
            return;
        }

        var customDraft = new CustomInlineDraft(MarkdownNodeKinds.HtmlInline)
        {
            CustomData = inline.Tag
        };
        renderer.AddInline(customDraft);
    }

    private static bool TryWriteBreakTag(DocumentSnapshotRenderer renderer, ReadOnlySpan<char> tag)
    {
        // Matches the br name case-insensitively when a '>', '/' or space follows it. So <br>,
        // <BR/> and <br /> all match, but <bra> does not.
        if (tag.Length >= 4
            && (tag[1] == 'b' || tag[1] == 'B')
            && (tag[2] == 'r' || tag[2] == 'R')
            && (tag[3] == '>' || tag[3] == '/' || tag[3] == ' '))
        {
            renderer.AddInline(new LineBreakInlineDraft(isHard: true));
            return true;
        }

        return false;
    }

    private static bool TryWriteClosingTag(DocumentSnapshotRenderer renderer, ReadOnlySpan<char> tagName)
        => renderer.TryPopMatching(tagName);

    private static ReadOnlySpan<char> GetTagName(ReadOnlySpan<char> tag, bool isClosingTag)
    {
        // Skips "<" or "</". For example, "</span>" gives "span" and "<a href=x>" gives "a".
        var tagStart = isClosingTag ? 2 : 1;
        if (tagStart >= tag.Length)
        {
            return default;
        }

        // HTML names are ASCII; the name ends at the first ASCII delimiter.
        var index = tagStart;
        for (; index < tag.Length; index++)
        {
            var value = tag[index];
            if (value == '>' || value == ' ' || value == '/')
            {
                break;
            }
        }

        // If a delimiter sits right at tagStart, as in "< a>", the name is empty and the caller
        // writes a custom node.
        return tag[tagStart..index];
    }

}
