/*
 * Holds block adorners in a list and keeps them sorted by ZIndex lazily: Add and ZIndex changes
 * mark the list dirty, and the indexer or enumerator sorts it on the next read. Adding subscribes
 * to each adorner's Changed and PropertyChanged, and Remove or Clear unsubscribes. Adorner Changed
 * events, like adds, removals and clears, are re-raised as the collection's own Changed. The
 * internal owner can register add and remove callbacks through SetCallbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// Collection of block adorners, enumerated in <see cref="BlockAdorner.ZIndex"/> order.
/// </summary>
public sealed class BlockAdornerCollection : IReadOnlyList<BlockAdorner>
{
    private readonly List<BlockAdorner> _items = [];
    private Action<BlockAdorner>? _onAdd;
    private Action<BlockAdorner>? _onRemove;
    /// <summary>
    /// Set by Add and by a ZIndex change; cleared only after a sort, so reads between changes skip
    /// sorting.
    /// </summary>
    private bool _sortDirty;

    /// <summary>
    /// Count does not sort, because sorting never changes the number of items.
    /// </summary>
    public int Count => _items.Count;

    public BlockAdorner this[int index]
    {
        get
        {
            EnsureSorted();
            return _items[index];
        }
    }

    public void Add(BlockAdorner adorner)
    {
        _items.Add(adorner);
        adorner.Changed += OnAdornerChanged;
        adorner.PropertyChanged += OnAdornerPropertyChanged;
        // The add callback runs before Changed is raised, so the owner sees the adorner first.
        _onAdd?.Invoke(adorner);
        _sortDirty = true;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public bool Remove(BlockAdorner adorner)
    {
        if (_items.Remove(adorner))
        {
            adorner.Changed -= OnAdornerChanged;
            adorner.PropertyChanged -= OnAdornerPropertyChanged;
            _onRemove?.Invoke(adorner);
            Changed?.Invoke(this, EventArgs.Empty);
            return true;
        }

        return false;
    }

    public void Clear()
    {
        // Each adorner is unsubscribed and reported to the remove callback before the list is
        // emptied.
        for (var i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            item.Changed -= OnAdornerChanged;
            item.PropertyChanged -= OnAdornerPropertyChanged;
            _onRemove?.Invoke(item);
        }

        _items.Clear();
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? Changed;

    internal void SetCallbacks(Action<BlockAdorner>? onAdd, Action<BlockAdorner>? onRemove)
    {
        _onAdd = onAdd;
        _onRemove = onRemove;
    }

    internal void EnsureSorted()
    {
        if (_sortDirty)
        {
            // List.Sort is not stable, so adorners with equal ZIndex have no fixed relative order.
            _items.Sort(static (a, b) => a.ZIndex.CompareTo(b.ZIndex));
            _sortDirty = false;
        }
    }

    public IEnumerator<BlockAdorner> GetEnumerator()
    {
        EnsureSorted();
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private void OnAdornerChanged(object? sender, EventArgs e)
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnAdornerPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Only ZIndex affects order, so other property changes leave the current sort in place.
        if (e.Property == BlockAdorner.ZIndexProperty)
        {
            _sortDirty = true;
        }
    }
}
