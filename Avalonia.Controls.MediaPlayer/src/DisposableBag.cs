/*
 * Collects disposable items under one lock so they can all be disposed together, once. After the
 * bag is disposed, Add disposes each new item at once instead of storing it, and Remove does
 * nothing and returns false. The items' own Dispose calls always run after the lock is released.
 */
using System;
using System.Collections.Generic;

internal sealed class DisposableBag : IDisposable
{
    #region Private fields

    private readonly List<IDisposable> _items;
    private bool _isDisposed;
    private readonly object _lockObject = new();
    #endregion
    #region Constructors
    public DisposableBag()
    {
        _items = new List<IDisposable>();
    }

    public DisposableBag(params IDisposable[] disposables)
    {
        ArgumentNullException.ThrowIfNull(disposables);

        _items = [.. disposables];
    }
    #endregion Constructors

    #region Public properties

    public int Count
    {
        get
        {
            lock (_lockObject)
            {
                return _items.Count;
            }
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// The item is disposed outside the lock, so its Dispose cannot run while the lock is held.
    /// </summary>
    public void Add(IDisposable item)
    {
        ArgumentNullException.ThrowIfNull(item);

        bool disposeNow;
        lock (_lockObject)
        {
            disposeNow = _isDisposed;
            if (!_isDisposed)
            {
                _items.Add(item);
            }
        }
        if (disposeNow)
        {
            item.Dispose();
        }
    }

    /// <summary>
    /// Removing an item also disposes it. It returns false and leaves the item undisposed if the
    /// item is not in the bag or the bag is already disposed.
    /// </summary>
    public bool Remove(IDisposable item)
    {
        ArgumentNullException.ThrowIfNull(item);

        var removed = false;

        lock (_lockObject)
        {
            if (!_isDisposed)
            {
                removed = _items.Remove(item);
            }
        }

        if (removed)
        {
            item.Dispose();
        }

        return removed;
    }
    #endregion
    #region IDisposable methods
    public void Dispose()
    {
        List<IDisposable> toDispose;

        lock (_lockObject)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            // The snapshot lets the items be disposed after the lock is released. A second Dispose
            // call returns early at the check above, so no item is disposed twice by the bag.
            toDispose = new List<IDisposable>(_items);
            _items.Clear();
        }

        foreach (var item in toDispose)
        {
            item.Dispose();
        }
    }
    #endregion
}
