/*
 * Immutable record of one change: where it starts, how many chars it covers and how many it
 * inserted, the node involved, its kind and a stamp. Equality, the operators and hashing all
 * compare by value over every field except Node.
 */
using System;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// A single recorded change to the document.
/// </summary>
internal readonly struct DocumentChange : IEquatable<DocumentChange>
{
    private readonly int _offset;
    private readonly int _length;
    private readonly int _insertedLength;
    private readonly TextNode _node;
    private readonly DocumentChangeKind _kind;
    /// <summary>
    /// Compared in Equals like the other value fields, so two changes that differ only by stamp are
    /// unequal.
    /// </summary>
    private readonly long _stamp;

    public DocumentChange(int offset, int length, int insertedLength, TextNode node, DocumentChangeKind kind, long stamp)
    {
        _offset = offset;
        _length = length;
        _insertedLength = insertedLength;
        _node = node;
        _kind = kind;
        _stamp = stamp;
    }

    public int Offset => _offset;

    public int Length => _length;

    public int InsertedLength => _insertedLength;

    public TextNode Node => _node;

    public DocumentChangeKind Kind => _kind;

    public long Stamp => _stamp;

    public override bool Equals(object? obj) => obj is DocumentChange other && Equals(other);

    /// <summary>
    /// Node is left out of equality and hashing; changes with the same offset, length, inserted length,
    /// kind and stamp are equal even for different node objects.
    /// </summary>
    public bool Equals(DocumentChange other) =>
        Offset == other.Offset &&
        Length == other.Length &&
        InsertedLength == other.InsertedLength &&
        Kind == other.Kind &&
        Stamp == other.Stamp;

    /// <summary>
    /// The hash starts at 17, then each field is folded in, in Equals order, by multiplying by 31
    /// and adding that field's hash; with offset 1 the first step gives 17 × 31 + 1 = 528.
    /// </summary>
    public override int GetHashCode()
    {
        // Large values wrap around instead of throwing, even when the project checks arithmetic
        // overflow.
        unchecked
        {
            var hash = 17;
            hash = hash * 31 + Offset.GetHashCode();
            hash = hash * 31 + Length.GetHashCode();
            hash = hash * 31 + InsertedLength.GetHashCode();
            hash = hash * 31 + Kind.GetHashCode();
            hash = hash * 31 + Stamp.GetHashCode();
            return hash;
        }
    }

    public static bool operator ==(DocumentChange left, DocumentChange right) => left.Equals(right);

    public static bool operator !=(DocumentChange left, DocumentChange right) => !left.Equals(right);
}
