/*
 * Static map from a native pointer's address to the managed object that owns it, so a raw pointer
 * can be turned back into its wrapper. It uses a plain Dictionary with no locking.
 */
using System.Collections.Generic;

internal static class MediaRegistry
{
    private static readonly Dictionary<nint, IOwnedHandle> _entries = new Dictionary<nint, IOwnedHandle>();

    public static unsafe IOwnedHandle Find(void* pointer)
    {
        // Returns null for an address that was never registered or has been removed.
        return _entries.GetValueOrDefault((nint)pointer);
    }

    public static unsafe void Register(IOwnedHandle handle)
    {
        // TryAdd keeps the first object registered for an address and silently ignores later ones.
        _entries.TryAdd((nint)handle.Pointer, handle);
    }

    public static unsafe void Unregister(IOwnedHandle handle)
    {
        _entries.Remove((nint)handle.Pointer);
    }
}
