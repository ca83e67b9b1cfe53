using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media.TextFormatting.Unicode;

/// <summary>
/// Helper class for moving between grapheme cluster boundaries.
/// </summary>
internal static class GraphemeBoundary
{
    /// <summary>
    /// Upper bound on how much text is read per step, which also sizes the stack buffer; a cluster
    /// longer than this is cut at 64 characters.
    /// </summary>
    private const int MaxClusterLength = 64;

    /// <summary>
    /// Gets the offset after the grapheme cluster that starts at the given offset.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The absolute offset to start from.</param>
    /// <param name="limit">The offset that must not be exceeded.</param>
    /// <returns>The offset of the next grapheme boundary.</returns>
    public static int GetNextGraphemeOffset(TextDocument document, int offset, int limit)
    {
        if (offset >= limit)
        {
            return offset;
        }

        // The read is capped by the limit, so for example offset 10 with limit 12 reads at most 2
        // characters.
        var length = Math.Min(limit - offset, MaxClusterLength);
        Span<char> buffer = stackalloc char[MaxClusterLength];
        var copied = CopyText(document, offset, buffer.Slice(0, length));

        // If no text can be read, fall back to one code unit so the caret still advances.
        if (copied <= 0)
        {
            return Math.Min(offset + 1, limit);
        }

        var enumerator = new GraphemeEnumerator(buffer.Slice(0, copied));

        if (!enumerator.MoveNext(out var grapheme) || grapheme.Length <= 0)
        {
            return Math.Min(offset + 1, limit);
        }

        // The result is clamped so it never passes the limit.
        return Math.Min(offset + grapheme.Length, limit);
    }

    /// <summary>
    /// Gets the offset of the grapheme cluster that ends at the given offset.
    /// </summary>
    /// <param name="document">The text document.</param>
    /// <param name="offset">The absolute offset to start from.</param>
    /// <param name="limit">The offset that must not be passed.</param>
    /// <returns>The offset of the previous grapheme boundary.</returns>
    public static int GetPreviousGraphemeOffset(TextDocument document, int offset, int limit)
    {
        if (offset <= limit)
        {
            return offset;
        }

        // Up to 64 characters before the offset are read and enumerated from the front; the start
        // of the last cluster is the previous boundary.
        var start = Math.Max(limit, offset - MaxClusterLength);
        var length = offset - start;
        Span<char> buffer = stackalloc char[MaxClusterLength];

        // On a short read, step back one code unit instead of enumerating incomplete text.
        if (CopyText(document, start, buffer.Slice(0, length)) != length)
        {
            return Math.Max(offset - 1, limit);
        }

        var enumerator = new GraphemeEnumerator(buffer.Slice(0, length));
        var position = 0;

        while (enumerator.MoveNext(out var grapheme))
        {
            var end = position + grapheme.Length;

            // The cluster that reaches the end of the buffer is the one being stepped over, so its
            // start is returned.
            if (end >= length)
            {
                break;
            }

            position = end;
        }

        return start + position;
    }

    private static int CopyText(TextDocument document, int offset, Span<char> buffer)
    {
        var copied = 0;

        // The document may return text in several segments, so the copy repeats until the buffer
        // is full or no text remains.
        while (copied < buffer.Length)
        {
            var text = document.GetTextMemory(offset + copied, buffer.Length - copied);

            if (text.IsEmpty)
            {
                break;
            }

            text.Span.CopyTo(buffer.Slice(copied));
            copied += text.Length;
        }

        return copied;
    }
}
