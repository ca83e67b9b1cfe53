/*
 * Describes a range of text as a rope node plus a start and a length, and produces the characters
 * only when asked: a leaf yields a slice of its own text, and any other node is copied into a new
 * array.
 */
using System;

/// <summary>
/// A range of text captured from the text store.
/// </summary>
internal readonly record struct CapturedText
{
    private readonly TextStore.RopeNode? _node;
    private readonly int _start;
    private readonly int _length;

    internal CapturedText(TextStore.RopeNode? node, int start, int length)
    {
        _node = node;
        _start = start;
        _length = length;
    }

    public int Length => _length;

    public ReadOnlyMemory<char> GetMemory()
    {
        if (_length == 0 || _node == null)
            return ReadOnlyMemory<char>.Empty;

        // Start is clamped at 0 and the count to what the leaf holds; a 10-char leaf with start 7
        // and length 5 gives the 3 chars from 7.
        if (_node is TextStore.RopeLeaf leaf)
        {
            var start = Math.Max(0, _start);
            var available = leaf.Text.Length - start;
            var count = Math.Min(_length, available);
            if (count <= 0)
                return ReadOnlyMemory<char>.Empty;

            return leaf.Text.Slice(start, count);
        }

        // The returned memory covers only what CopyTo2 reports as written, which can be fewer than
        // Length chars.
        var buffer = new char[_length];
        var written = 0;
        TextStore.CopyTo2(_node, _start, _length, buffer, ref written);
        return buffer.AsMemory(0, written);
    }

    public override string ToString() => GetMemory().ToString();

    internal TextStore.RopeNode? GetSegment() => _node;

    /// <summary>
    /// Count and Length return the same stored length, and ToString and ToText return the same
    /// text.
    /// </summary>
    public int Count => _length;

    public string ToText() => GetMemory().ToString();
}

internal static class CapturedTextExtensions
{
    /// <summary>
    /// Rope nodes are never changed in place, so a capture is shared as it is.
    /// </summary>
    public static CapturedText Clone(this CapturedText text) => text;
}
