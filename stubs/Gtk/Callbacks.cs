// Keeps the managed delegates that GTK callbacks (filter and sort functions) call, until GTK releases them.
using System.Runtime.InteropServices;

namespace Gtk;

internal static class Callbacks
{
    public static IntPtr Keep(Delegate callback) => GCHandle.ToIntPtr(GCHandle.Alloc(callback));

    public static T Get<T>(IntPtr data) where T : Delegate => (T)GCHandle.FromIntPtr(data).Target;

    [UnmanagedCallersOnly]
    public static void Release(IntPtr data) => GCHandle.FromIntPtr(data).Free();
}
