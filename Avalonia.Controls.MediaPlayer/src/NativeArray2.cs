/*
 * Base for wrappers around a native array of pointers: the constructor turns each element into a
 * managed item through CreateItem, and disposal hands the native array back through ReleaseArray.
 * The items are a snapshot, so Count is fixed at construction. Dispose and the finalizer share one
 * path guarded by _disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal abstract unsafe class NativeArray2<TItem, TNative> : IDisposable, IHandle, IEnumerable<TItem>, IEnumerable where TItem : class where TNative : unmanaged
{
    private readonly TItem[] _items;

    private bool _disposed;

    private TNative** _handle;

    public int Count => _items.Length;

    public TItem this[int index] => _items[index];

    public TNative** Handle {
        get {
            return _handle;
        }
        private set {
            _handle = value;
        }
    }

    void* IHandle.Pointer => Handle;

    protected NativeArray2(TNative** data, uint length)
    {
        Handle = data;
        // Handle is kept even when the array is treated as empty, so a non-null block with length
        // 0 is still released on disposal.
        if (data == null || length == 0) {
            _items = Array.Empty<TItem>();
            return;
        }
        _items = new TItem[length];
        for (uint i = 0u; i < (ulong)_items.Length; i++) {
            // CreateItem is an override called from this base constructor, so it runs before the
            // derived class's constructor body and cannot rely on that class's fields.
            _items[i] = CreateItem(data[i]);
        }
    }

    protected abstract TItem CreateItem(TNative* item);

    public TItem[] ToArray()
    {
        // Returns a copy, so callers cannot change the internal array.
        return _items.ToArray();
    }

    protected abstract void ReleaseArray(TNative** array);

    public IEnumerator<TItem> GetEnumerator()
    {
        return ((IEnumerable<TItem>)_items).GetEnumerator();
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
                // Managed items are only cleared on explicit Dispose. Count stays the same
                // afterwards and the indexer then returns null.
                Array.Clear(_items);
            }
            if (Handle != null) {
                ReleaseArray(Handle);
                // Nulling Handle stops a second ReleaseArray on the same block.
                Handle = null;
            }
            _disposed = true;
        }
    }

    ~NativeArray2()
    {
        Dispose(disposing: false);
    }
}
