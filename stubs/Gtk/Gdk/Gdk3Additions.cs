// Stands in for members of GDK 3.4-3.22 that GtkSharp 3.1.2's existing Gdk classes and enums lack (the default
// seat, monitors, smooth scrolling, keymap states, ...): extension members that call Debian's libgdk-3.
using System.Runtime.InteropServices;
using Gdk;
using Monitor = Gdk.Monitor;
using static Gtk.NativeNames;

// In the global namespace, as GtkSharp 3.24's instance members are found without a using directive.
public static class Gdk3Additions
{
    extension(Display display)
    {
        public Seat DefaultSeat => GLib.Object.GetObject(gdk_display_get_default_seat(display.Handle)) as Seat;

        public int NMonitors => gdk_display_get_n_monitors(display.Handle);

        public Monitor PrimaryMonitor => GLib.Object.GetObject(gdk_display_get_primary_monitor(display.Handle)) as Monitor;

        /// <summary>The GType of the display's own class, such as GdkX11Display or GdkWaylandDisplay.</summary>
        public GLib.GType NativeType => new(Marshal.ReadIntPtr(Marshal.ReadIntPtr(display.Handle)));

        public Monitor GetMonitor(int monitorNum) => GLib.Object.GetObject(gdk_display_get_monitor(display.Handle, monitorNum)) as Monitor;

        public Monitor GetMonitorAtWindow(Window window) => GLib.Object.GetObject(gdk_display_get_monitor_at_window(display.Handle, window.Handle)) as Monitor;
    }

    extension(EventScroll evnt)
    {
        public double DeltaX => gdk_event_get_scroll_deltas(evnt.Handle, out var x, out _) ? x : 0;

        public double DeltaY => gdk_event_get_scroll_deltas(evnt.Handle, out _, out var y) ? y : 0;
    }

    extension(Keymap keymap)
    {
        public uint ModifierState => gdk_keymap_get_modifier_state(keymap.Handle);

        public bool ScrollLockState => gdk_keymap_get_scroll_lock_state(keymap.Handle);
    }

    extension(Pixbuf pixbuf)
    {
        public ulong ByteLength => gdk_pixbuf_get_byte_length(pixbuf.Handle);
    }

    extension(Pixbuf)
    {
        /// <summary>
        /// A copy of the window's pixels in the given area (GtkSharp 3.24's Pixbuf(Window, x, y, width, height)); null
        /// when the area can't be read, such as off screen.
        /// </summary>
        public static Pixbuf FromWindow(Window window, int x, int y, int width, int height) =>
            GLib.Object.GetObject(gdk_pixbuf_get_from_window(window.Handle, x, y, width, height), true) as Pixbuf;
    }

    extension(EventMask)
    {
        public static EventMask SmoothScrollMask => (EventMask)(1 << 23);
    }

    extension(EventType)
    {
        public static EventType DoubleButtonPress => EventType.TwoButtonPress;
        public static EventType TripleButtonPress => EventType.ThreeButtonPress;
    }

    extension(ScrollDirection)
    {
        public static ScrollDirection Smooth => (ScrollDirection)4;
    }

    [DllImport(Gdk3)] private static extern IntPtr gdk_display_get_default_seat(IntPtr raw);
    [DllImport(Gdk3)] private static extern int gdk_display_get_n_monitors(IntPtr raw);
    [DllImport(Gdk3)] private static extern IntPtr gdk_display_get_primary_monitor(IntPtr raw);
    [DllImport(Gdk3)] private static extern IntPtr gdk_display_get_monitor(IntPtr raw, int monitorNum);
    [DllImport(Gdk3)] private static extern IntPtr gdk_display_get_monitor_at_window(IntPtr raw, IntPtr window);
    [DllImport(Gdk3)] private static extern bool gdk_event_get_scroll_deltas(IntPtr evnt, out double deltaX, out double deltaY);
    [DllImport(Gdk3)] private static extern uint gdk_keymap_get_modifier_state(IntPtr raw);
    [DllImport(Gdk3)] private static extern bool gdk_keymap_get_scroll_lock_state(IntPtr raw);
    [DllImport(Gdk3)] private static extern IntPtr gdk_pixbuf_get_from_window(IntPtr window, int x, int y, int width, int height);
    [DllImport("libgdk_pixbuf-2.0.so.0")] private static extern nuint gdk_pixbuf_get_byte_length(IntPtr raw);
}

namespace Gdk
{
    /// <summary>The GDK key values the front end names.</summary>
    public static class Constants
    {
        public const uint KEY_Return = 0xff0d;
    }
}
