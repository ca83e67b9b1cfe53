namespace Avalonia.Controls.Documents.Serialization.Html;

using System;

/// <summary>
/// Attribute information for a parsed HTML tag.
/// </summary>
public readonly ref struct HtmlTagAttributes
{
    /// <summary>
    /// As a ref struct this cannot be stored in a field or used across an await; it is valid only
    /// while the tag text it slices is alive.
    /// </summary>
    private readonly ReadOnlySpan<char> _source;
    private readonly ReadOnlySpan<HtmlAttributeRange> _entries;

    internal HtmlTagAttributes(
        ReadOnlySpan<char> source,
        ReadOnlySpan<HtmlAttributeRange> entries)
    {
        _source = source;
        _entries = entries;
    }

    /// <summary>Number of attributes in the tag.</summary>
    public int Count => _entries.Length;

    /// <summary>
    /// Gets the name of the attribute at the specified index.
    /// </summary>
    public ReadOnlySpan<char> GetName(int index)
    {
        // The unsigned cast rejects negative indexes in the same comparison.
        if ((uint)index >= (uint)_entries.Length)
            throw new ArgumentOutOfRangeException(nameof(index));
        var entry = _entries[index];
        return _source.Slice(entry.NameStart, entry.NameLength);
    }

    /// <summary>
    /// Gets the value of the attribute at the specified index.
    /// </summary>
    public ReadOnlySpan<char> GetValue(int index)
    {
        if ((uint)index >= (uint)_entries.Length)
            throw new ArgumentOutOfRangeException(nameof(index));
        var entry = _entries[index];
        return _source.Slice(entry.ValueStart, entry.ValueLength);
    }

    /// <summary>
    /// Attempts to get the value of an attribute by name (case-insensitive).
    /// </summary>
    public bool TryGetValue(ReadOnlySpan<char> name, out ReadOnlySpan<char> value)
    {
        // Linear scan; with duplicate attribute names the first one is returned.
        for (var i = 0; i < _entries.Length; i++)
        {
            var entry = _entries[i];
            if (_source.Slice(entry.NameStart, entry.NameLength)
                .Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                value = _source.Slice(entry.ValueStart, entry.ValueLength);
                return true;
            }
        }
        // On a miss the value is an empty span, not a default string.
        value = default;
        return false;
    }
}
