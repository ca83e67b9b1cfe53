/*
 * Wraps an array and a count as a read-only child list without copying either. The indexer and the
 * enumerator read only the first Count slots of the array. Equality compares the array reference
 * and the count, not the nodes themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// Read-only list of child snapshot nodes.
/// </summary>
public readonly struct SnapshotNodeChildren : IReadOnlyList<SnapshotNode>, IEquatable<SnapshotNodeChildren>
{
    private readonly SnapshotNode[]? _items;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public SnapshotNodeChildren(SnapshotNode[]? items, int count)
    {
        _items = items;
        // A negative count is stored as 0, so such an instance reports no children.
        Count = count < 0 ? 0 : count;
    }

    public static SnapshotNodeChildren Empty => new SnapshotNodeChildren(null, 0);

    public int Count { get; }

    /// <summary>
    /// Two instances are equal only when they share the same array object and the same count.
    /// Separate arrays holding identical nodes compare unequal.
    /// </summary>
    public bool Equals(SnapshotNodeChildren other) =>
        ReferenceEquals(_items, other._items) && Count == other.Count;

    public override bool Equals(object? obj) =>
        obj is SnapshotNodeChildren other && Equals(other);

    public override int GetHashCode()
    {
        unchecked
        {
            var hash = 17;
            hash = (hash * 31) + ((_items != null) ? _items.GetHashCode() : 0);
            return (hash * 31) + Count.GetHashCode();
        }
    }

    public static bool operator ==(SnapshotNodeChildren left, SnapshotNodeChildren right)
        => left.Equals(right);

    public static bool operator !=(SnapshotNodeChildren left, SnapshotNodeChildren right)
        => !left.Equals(right);

    public SnapshotNode this[int index]
    {
        get
        {
            // Casting to uint folds the negative case into one compare: index -1 becomes
            // 4294967295, which is never below Count.
            if (_items == null || (uint)index >= (uint)Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            return _items[index];
        }
    }

    /// <summary>
    /// Returning the struct enumerator lets foreach over this type run without allocating. The
    /// interface versions below box it.
    /// </summary>
    public Enumerator GetEnumerator() => new Enumerator(_items, Count);

    IEnumerator<SnapshotNode> IEnumerable<SnapshotNode>.GetEnumerator() => new Enumerator(_items, Count);
    IEnumerator IEnumerable.GetEnumerator() => new Enumerator(_items, Count);

    public struct Enumerator : IEnumerator<SnapshotNode>
    {
        private readonly SnapshotNode[]? _items;
        private readonly int _count;
        private int _index;

        public Enumerator(SnapshotNode[]? items, int count)
        {
            _items = items;
            _count = count;
            _index = -1;
        }

        public SnapshotNode Current => _items![_index];
        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            // Stops once the next index reaches the count. With Count 2, MoveNext succeeds for
            // indexes 0 and 1 and then returns false.
            var next = _index + 1;
            if (next >= _count)
                return false;

            _index = next;
            return true;
        }

        public void Reset() => _index = -1;

        public void Dispose()
        {
        }
    }
}
