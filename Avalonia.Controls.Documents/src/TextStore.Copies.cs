using System;

/// <summary>
/// Store operations beyond the core edits: inserting, sharing and copying whole stores or ranges,
/// finishing a built store, and reading text through a given store.
/// </summary>
internal sealed partial class TextStore
{
    /// <summary>
    /// Inserts the whole text of another store.
    /// </summary>
    public void Insert(int offset, TextStore other)
    {
        if (other.Length > 0)
            Insert(offset, other.GetText(0, other.Length));
    }

    /// <summary>
    /// A store of its own that shares this store's text as it is now; rope nodes are never changed
    /// in place, so later edits of either store leave the other alone.
    /// </summary>
    public TextStore CaptureStore()
    {
        var copy = new TextStore();
        copy._root = GetRoot();
        return copy;
    }

    /// <summary>
    /// A store holding a copy of a range of this one.
    /// </summary>
    public TextStore CopyRange(int offset, int length)
    {
        var copy = new TextStore();
        copy._root = length > 0 ? GetSubtree(offset, length) : null;
        return copy;
    }

    /// <summary>
    /// Finishes a store built by appending, for use by a snapshot.
    /// </summary>
    public TextStore Build()
    {
        FlushPending();
        return this;
    }

    internal static ReadOnlyMemory<char> LeaseText(TextStore store, int offset, int count) => store.GetText(offset, count);

    internal static void CopyText(TextStore store, int offset, int length, char[] destination, ref int copied) =>
        CopyTo2(store.GetRoot(), offset, length, destination, ref copied);
}
