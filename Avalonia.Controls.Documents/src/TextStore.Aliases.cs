using System;

/// <summary>
/// The other names under which the text model and the snapshots use the store's operations.
/// </summary>
internal sealed partial class TextStore
{
    public CapturedText Capture(int offset, int length) => GetSegment(offset, length);

    public CapturedText CaptureText(int offset, int length) => GetSegment(offset, length);

    public CapturedText CaptureNodes(int offset, int length) => GetSegment(offset, length);

    public ReadOnlyMemory<char> GetTextMemory(int offset, int count) => GetText(offset, count);

    public void InsertText(int offset, ReadOnlyMemory<char> text) => Insert(offset, text);

    public void InsertText(int offset, string text) => Insert(offset, text.AsMemory());

    public void InsertChars(int offset, ReadOnlyMemory<char> text) => Insert(offset, text);

    public void InsertNodes(int offset, ReadOnlyMemory<char> text) => Insert(offset, text);

    public void InsertSnapshotNodes(int offset, CapturedText text) => Insert(offset, text.GetMemory());

    /// <summary>
    /// Inserts the whole text of another store.
    /// </summary>
    public void Insert(int offset, TextStore other)
    {
        if (other.Length > 0)
            Insert(offset, other.GetText(0, other.Length));
    }

    /// <summary>
    /// Adds a segment of text at <paramref name="offset"/>, the end of the text built so far.
    /// </summary>
    public void AppendFixedSegment(int offset, ReadOnlyMemory<char> text) => Insert(offset, text);

    public void RemoveText(int offset, int length) => Remove(offset, length);

    public void DeleteText(int offset, int length) => Remove(offset, length);

    public void DeleteNodes(int offset, int length) => Remove(offset, length);

    public void ReplaceNodes(int offset, int length, ReadOnlyMemory<char> text) => Replace(offset, length, text);

    public void Refresh() => Rebuild();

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
