/*
 * Writes a code block as one CodeBlock-kind paragraph whose custom data is the fence's language
 * string, or null. The text is then added as slices of the block's source lines, joined by
 * newlines. Only a FencedCodeBlock parsed by FencedCodeBlockParser can yield a language, so
 * indented blocks always carry null.
 */
using System;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Parsers;
using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Renders fenced and indented code blocks as plain-text paragraphs with attached code-block metadata.
/// </summary>
internal sealed class CodeBlockRenderer : ObjectRenderer<CodeBlock>
{
    protected override void Write(DocumentSnapshotRenderer renderer, CodeBlock obj)
    {
        string? language = null;
        if (obj is FencedCodeBlock fencedCodeBlock && obj.Parser is FencedCodeBlockParser fencedCodeBlockParser)
        {
            language = TryGetLanguage(fencedCodeBlock, fencedCodeBlockParser);
        }

        // The paragraph has to exist before SetParagraphCustomData and AddText, because both act
        // on the paragraph most recently added.
        renderer.SnapshotBuilder.AddParagraph(MarkdownNodeKinds.CodeBlock);
        renderer.SnapshotBuilder.SetParagraphCustomData(language);
        AppendLeafText(renderer.SnapshotBuilder, obj);
    }

    /// <summary>
    /// Appends each line up to the last non-empty line as its own slice of the shared source text,
    /// with a line break between lines.
    /// </summary>
    private static void AppendLeafText(DocumentSnapshotBuilder builder, LeafBlock block)
    {
        if (block.Lines.Lines is null)
        {
            return;
        }

        var lines = block.Lines;
        var count = lines.Count;
        if (count == 0)
        {
            return;
        }

        // Only the first line's Text is checked; if it is null the block adds no text at all.
        ref var firstSlice = ref lines.Lines[0].Slice;
        if (firstSlice.Text == null)
        {
            return;
        }

        var lastIndex = 0;

        for (var i = count - 1; i >= 1; i--)
        {
            ref var slice = ref lines.Lines[i].Slice;
            if (slice.Start <= slice.End)
            {
                lastIndex = i;
                break;
            }
        }

        for (var i = 0; i <= lastIndex; i++)
        {
            ref var slice = ref lines.Lines[i].Slice;
            // Blank lines inside the kept range still get their separator, so "a", "", "b" becomes
            // "a\n\nb".
            if (i > 0)
            {
                builder.AddText("\n".AsMemory());
            }

            if (slice.Text != null && slice.Start <= slice.End)
            {
                // End is inclusive, so the length is End - Start + 1; for Start 4 and End 6 that
                // is 3 characters.
                builder.AddText(slice.Text.AsMemory(slice.Start, slice.End - slice.Start + 1));
            }
        }
    }

    private static string? TryGetLanguage(
        IFencedBlock block,
        FencedCodeBlockParser parser)
    {
        // Replace removes every occurrence of the parser's InfoPrefix, not only a leading one, and
        // then trims.
        var info = block.Info?.Replace(parser.InfoPrefix ?? string.Empty, string.Empty).Trim();
        var args = block.Arguments?.Trim();

        // Without info the result is null even when arguments exist. Otherwise, info "csharp" with
        // arguments "title" yields "csharp title".
        if (string.IsNullOrWhiteSpace(info))
        {
            return null;
        }

        if (!string.IsNullOrWhiteSpace(args))
        {
            return info + " " + args;
        }

        return info;
    }
}
