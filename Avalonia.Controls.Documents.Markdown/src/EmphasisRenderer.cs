/*
 * Maps each emphasis delimiter to an inline wrapper and writes the emphasised content. A fast path
 * handles a chain of single-child emphasis nodes that ends in one literal or code span: it
 * collects a wrapper per level in a pooled array and emits one wrapped run through WriteWrapped.
 * Any other shape is written by pushing an inline scope for the outer wrapper, rendering the
 * children through their own renderers, and popping back to the saved depth. An unknown delimiter
 * writes the children with no wrapper.
 */
using System;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders emphasis delimiters and extended emphasis inline wrappers.
/// </summary>
internal sealed class EmphasisRenderer : ObjectRenderer<EmphasisInline>
{
    /// <summary>
    /// Caps the fast path at eight wrappers in total; deeper chains, counting the extra code
    /// wrapper, take the scope path.
    /// </summary>
    private const int InnerTextWrappersPoolSize = 8;

    /// <summary>
    /// One array per renderer instance, reused by every Write call. Each fast-path call overwrites
    /// the slots it uses before reading them.
    /// </summary>
    private readonly InlineWrapper[] _innerTextWrappersPool = new InlineWrapper[InnerTextWrappersPoolSize];

    protected override void Write(DocumentSnapshotRenderer renderer, EmphasisInline obj)
    {
        if (!TryGetWrapper(obj, out var wrapper))
        {
            renderer.WriteChildren(obj);
            return;
        }

        // The fast path recomputes the wrapper for obj itself, so the wrapper from TryGetWrapper
        // above is used only by the scope path below.
        if (TryAppendTextRun(renderer, obj, _innerTextWrappersPool))
        {
            return;
        }

        // The depth is taken before the push so that PopTo returns to it after the children have
        // been written.
        var blockIndex = renderer.Depth;
        renderer.PushInline(new InlineScope(wrapper.CreateDraft(), null));
        renderer.WriteChildren(obj);
        renderer.PopTo(blockIndex);
    }

    private static bool TryAppendTextRun(DocumentSnapshotRenderer renderer, EmphasisInline obj, InlineWrapper[] wrapperPool)
    {
        var arrayPoolSize = wrapperPool.Length;
        // The walk starts at obj itself, so the outermost wrapper is the first one stored in the
        // pool.
        Inline child = obj;
        while (child is EmphasisInline emphasis)
        {
            if (arrayPoolSize == 0 || !TryGetWrapper(emphasis, out var nestedWrapper))
            {
                return false;
            }

            // Slots are filled from the end backward. For bold around italic around x, the pool
            // holds Bold at index 7 and Italic at index 6. The span passed on is therefore
            // [Italic, Bold], innermost first.
            wrapperPool[--arrayPoolSize] = nestedWrapper;

            var nestedChild = emphasis.FirstChild;
            // The fast path needs exactly one child per level; a sibling anywhere sends the whole
            // node down the scope path, and partly filled slots are simply ignored.
            if (nestedChild is null || nestedChild.NextSibling is not null)
            {
                return false;
            }

            child = nestedChild;
        }

        if (child is LiteralInline literal)
        {
            var slice = literal.Content;
            // A null or empty literal, where Start > End, falls back to the scope path.
            if (slice.Text is null || slice.Start > slice.End)
            {
                return false;
            }

            renderer.WriteWrapped(slice.Text, slice.Start, slice.Length,
                wrapperPool.AsSpan(arrayPoolSize));
            return true;
        }

        if (child is CodeInline code)
        {
            if (arrayPoolSize == 0)
            {
                return false;
            }

            // A code span adds its own CodeInline wrapper as the innermost entry, so it needs one
            // more free slot.
            wrapperPool[--arrayPoolSize] = new InlineWrapper(MarkdownNodeKinds.CodeInline);
            renderer.WriteWrapped(code.Content ?? string.Empty,
                wrapperPool.AsSpan(arrayPoolSize));
            return true;
        }

        return false;
    }

    private static bool TryGetWrapper(EmphasisInline emphasis, out InlineWrapper wrapper)
    {
        switch (emphasis.DelimiterChar)
        {
            case '*':
            case '_':
                // With * or _, exactly two delimiters mean bold and any other count means italic,
                // so a count of three also gives italic.
                wrapper = emphasis.DelimiterCount == 2
                    ? InlineWrapper.Bold
                    : InlineWrapper.Italic;
                return true;
            case '~':
                // With ~, two delimiters mean strikethrough as a formatted span; any other count
                // means subscript.
                wrapper = emphasis.DelimiterCount == 2
                    ? InlineWrapper.Span(inlineFormatting: new InlineFormatting
                    {
                        TextDecorations = TextDecorationFlags.Strike
                    })
                    : InlineWrapper.Subscript;
                return true;
            case '=':
                // Highlighted text gets the Marked node kind plus a background colour. That colour
                // is taken from Brushes.LightGoldenrodYellow, with a fixed fallback value used if
                // the brush is null.
                wrapper = new InlineWrapper(
                    MarkdownNodeKinds.Marked,
                    textElementFormatting: new TextElementFormatting
                    {
                        BackgroundArgb = Avalonia.Media.Brushes.LightGoldenrodYellow?.Color.ToUInt32() ?? 0xFFFAFAD2u
                    });
                return true;
            case '+':
                wrapper = InlineWrapper.Underline;
                return true;
            case '^':
                wrapper = InlineWrapper.Superscript;
                return true;
            default:
                wrapper = default;
                return false;
        }
    }
}
