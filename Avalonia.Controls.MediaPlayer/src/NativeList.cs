/*
 * Base for wrappers around a native singly linked list: the constructor walks from the head node
 * through GetNext, creating one managed item per node until a null link. On disposal ReleaseNode
 * is called once, with the head node only. Dispose and the finalizer share one path guarded by
 * _disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal abstract unsafe class NativeList<TItem, TNative> : IDisposable, IHandle, IEnumerable<TItem>, IEnumerable where TItem : class where TNative : unmanaged
{
    private readonly List<TItem> _items = new List<TItem>();

    private bool _disposed;

    private TNative* _handle;

    public int Count => _items.Count;

    public TItem this[int index] => _items[index];

    public TNative* Handle {
        get {
            return _handle;
        }
        private set {
            _handle = value;
        }
    }

    void* IHandle.Pointer => Handle;

    protected NativeList(TNative* data)
    {
        Handle = data;
        // A null head gives an empty list, and the walk ends at the first null next pointer.
        while (data != null) {
            // CreateItem and GetNext are overrides called from this base constructor, before the
            // derived class's constructor body has run.
            _items.Add(CreateItem(data));
            data = GetNext(data);
        }
    }

    protected abstract TItem CreateItem(TNative* node);

    protected abstract TNative* GetNext(TNative* node);

    public TItem[] ToArray()
    {
        return _items.ToArray();
    }

    protected abstract void ReleaseNode(TNative* node);

    public IEnumerator<TItem> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    void IDisposable.Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed) {
            if (disposing) {
                // Only explicit Dispose clears the items, so Count becomes 0 afterwards. After
                // finalization the items are left as they were.
                _items.Clear();
            }
            if (Handle != null) {
                ReleaseNode(Handle);
                // Nulling Handle stops ReleaseNode running twice on the same head.
                Handle = null;
            }
            _disposed = true;
        }
    }

    ~NativeList()
    {
        Dispose(disposing: false);
    }
}
