// Stands in for GDK 3.24's GdkSeat, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgdk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gdk;

[Flags]
public enum SeatCapabilities { None = 0, Keyboard = 8 }

/// <summary>Called by Grab once the window is ready to be grabbed (unused by the front end: always null).</summary>
public delegate void SeatGrabPrepareFunc(Seat seat, Window window);

public class Seat : GLib.Object
{
    public Seat(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gdk_seat_get_type());

    public GrabStatus Grab(Window window, SeatCapabilities capabilities, bool ownerEvents, Cursor cursor, Event evnt, SeatGrabPrepareFunc prepareFunc)
    {
        if (prepareFunc != null) throw new NotSupportedException("A grab prepare function is not supported.");
        return gdk_seat_grab(Handle, window.Handle, capabilities, ownerEvents, cursor?.Handle ?? IntPtr.Zero, evnt?.Handle ?? IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
    }

    public void Ungrab() => gdk_seat_ungrab(Handle);

    [DllImport(Gdk3)] private static extern IntPtr gdk_seat_get_type();
    [DllImport(Gdk3)] private static extern GrabStatus gdk_seat_grab(IntPtr raw, IntPtr window, SeatCapabilities capabilities, bool ownerEvents, IntPtr cursor, IntPtr evnt, IntPtr prepareFunc, IntPtr prepareData);
    [DllImport(Gdk3)] private static extern void gdk_seat_ungrab(IntPtr raw);
}
