/*
 * Keeps a list of media library backends that Initialize sets up once and DisposeAll disposes
 * together.
 */
using System.Collections.Generic;

internal static class VlcLoader
{
    public static List<MediaLibrary>? Backends { get; private set; }
    public static bool Initialized { get; private set; } = false;
	
    public static void DisposeAll()
    {
        if (Backends == null) return;
	    
        foreach (var backend in Backends)
        {
            backend.Dispose();
        }
        // Initialized stays true after clearing, so a later Initialize call returns early and
        // leaves the list empty.
        Backends.Clear();
    }
    public static void Initialize()
    {
        if (Initialized) return;
        Backends = [];
        NativeLogBinder.GetFirstWorkingBackend();
        Initialized = true;
    }
}
