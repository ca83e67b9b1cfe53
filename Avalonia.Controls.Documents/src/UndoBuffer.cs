/*
 * Stores history units in a circular array whose newest entry sits at _top. When the array is
 * full, Push doubles it up to the limit; once it holds limit units, each push drops the oldest.
 * The indexer and enumerator count back from the top, so index 0 is the newest unit. A push is
 * skipped when the newest unit reports it can merge with the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Bounded stack of undo units kept in a ring buffer; index 0 is the most recent unit.
/// </summary>
internal sealed class UndoBuffer : IReadOnlyList<IUndoUnit>
{
    /// <summary>
    /// Capacity starts at 16, or at the limit if that is smaller, and slots outside the live range
    /// hold null.
    /// </summary>
    private IMergeableUndoUnit?[] _items;
    /// <summary>
    /// Slot of the newest unit, meaningful only while _count is above zero.
    /// </summary>
    private int _top;
    private int _count;
    private int _limit;

    public UndoBuffer(int limit)
    {
        if (limit <= 0)
            throw new ArgumentOutOfRangeException(nameof(limit), "Undo limit must be greater than zero.");

        _limit = limit;
        _items = new IMergeableUndoUnit?[Math.Min(limit, 16)];
    }

    public int Count => _count;

    public int Limit
    {
        get => _limit;
        set
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException(nameof(value), "Undo limit must be greater than zero.");

            _limit = value;
            TrimToLimit();
        }
    }

    public IUndoUnit this[int index]
    {
        get
        {
            if ((uint)index >= (uint)_count)
                throw new ArgumentOutOfRangeException(nameof(index));

            return _items[GetSlot(index)]!;
        }
    }

    public void Push(IMergeableUndoUnit action)
    {
        if (action is null)
            throw new ArgumentNullException(nameof(action));

        // When the newest unit reports it can merge with the new action, the action is not stored.
        if (_count > 0 && _items[_top]!.CanMergeWith(action))
            return;

        // With a full array, the buffer doubles when below the limit (capped at the limit); at the
        // limit, the oldest slot is freed, and that is exactly the slot _top moves into next.
        if (_count == _items.Length)
        {
            if (_count < _limit)
                Grow();
            else
                RemoveOldest();
        }

        _top = (_top + 1) % _items.Length;
        _items[_top] = action;
        _count++;
        // Needed after Limit was lowered below the capacity: with capacity 16, a limit cut to 10
        // and 10 units, a push makes 11 and the oldest is dropped here.
        TrimToLimit();
    }

    public IMergeableUndoUnit Pop()
    {
        if (_count == 0)
            throw new InvalidOperationException("Undo stack is empty.");

        var action = _items[_top]!;
        // The slot is cleared so the buffer keeps no reference to the popped unit.
        _items[_top] = null;
        // Adding the length before the modulo keeps the slot non-negative: with top 0 in 16 slots,
        // the new top is 15.
        _top = (_top - 1 + _items.Length) % _items.Length;
        _count--;
        return action;
    }

    public IMergeableUndoUnit Peek()
    {
        if (_count == 0)
            throw new InvalidOperationException("Undo stack is empty.");

        return _items[_top]!;
    }

    public void Clear()
    {
        if (_count == 0)
            return;

        Array.Clear(_items, 0, _items.Length);
        _count = 0;
        _top = 0;
    }

    /// <summary>
    /// Maps an index counted back from the newest unit to a slot; with top 2, 16 slots and index 5,
    /// the result is (2 − 5 + 16) % 16 = 13.
    /// </summary>
    private int GetSlot(int index) => (_top - index + _items.Length) % _items.Length;

    /// <summary>
    /// Slot of the oldest unit, count − 1 places behind the top.
    /// </summary>
    private int OldestSlot => (_top - _count + 1 + _items.Length) % _items.Length;

    private void RemoveOldest()
    {
        // Only the count changes, and _top stays on the newest unit.
        var slot = OldestSlot;
        _items[slot] = null;
        _count--;
    }

    private void Grow()
    {
        // Copies the units oldest first into a larger array, so the oldest lands at 0 and the
        // newest at _count − 1; 16 full slots with limit 100 grow to 32.
        var items = new IMergeableUndoUnit?[Math.Min(_limit, _items.Length * 2)];
        for (var i = 0; i < _count; i++)
        {
            items[i] = _items[(_top - _count + 1 + i + _items.Length) % _items.Length];
        }

        _items = items;
        _top = _count - 1;
    }

    private void TrimToLimit()
    {
        while (_count > _limit)
        {
            RemoveOldest();
        }
    }

    public UndoBufferEnumerator GetBufferEnumerator() => new UndoBufferEnumerator(this);

    IEnumerator<IUndoUnit> IEnumerable<IUndoUnit>.GetEnumerator() => GetBufferEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetBufferEnumerator();

    public struct UndoBufferEnumerator : IEnumerator<IUndoUnit>
    {
        private readonly UndoBuffer _buffer;
        private int _index;

        internal UndoBufferEnumerator(UndoBuffer buffer)
        {
            _buffer = buffer;
            _index = -1;
        }

        public IUndoUnit Current => _buffer[_index];

        object IEnumerator.Current => Current;

        /// <summary>
        /// Indices run from 0 upward, so enumeration yields the newest unit first.
        /// </summary>
        public bool MoveNext() => ++_index < _buffer._count;

        public void Reset() => _index = -1;

        public void Dispose()
        {
        }
    }
}
