/*
 * Copies a rectangle of a Cairo surface into a new GDK pixbuf by calling native GDK 3 directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Client.Utils;

public static class ImageSurfaceUtils
{
    [DllImport("libgdk-3.so.0")]
    private static extern IntPtr gdk_pixbuf_get_from_surface(IntPtr surface, int x, int y, int width, int height);

    public static Gdk.Pixbuf ToPixbuf(this Cairo.Surface surface, int x, int y, int width, int height)
    {
        var handle = gdk_pixbuf_get_from_surface(surface.Handle, x, y, width, height);
        
        // Wraps the native handle from the call above in a managed pixbuf.
        return new Gdk.Pixbuf(handle);
    }
}
