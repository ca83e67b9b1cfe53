// Stands in for GDK 3.24's GdkMonitor, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgdk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gdk;

public class Monitor : GLib.Object
{
    public Monitor(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gdk_monitor_get_type());

    public Rectangle Geometry
    {
        get
        {
            gdk_monitor_get_geometry(Handle, out var geometry);
            return geometry;
        }
    }

    public Rectangle Workarea
    {
        get
        {
            gdk_monitor_get_workarea(Handle, out var workarea);
            return workarea;
        }
    }

    public bool IsPrimary => gdk_monitor_is_primary(Handle);

    [DllImport(Gdk3)] private static extern IntPtr gdk_monitor_get_type();
    [DllImport(Gdk3)] private static extern void gdk_monitor_get_geometry(IntPtr raw, out Rectangle geometry);
    [DllImport(Gdk3)] private static extern void gdk_monitor_get_workarea(IntPtr raw, out Rectangle workarea);
    [DllImport(Gdk3)] private static extern bool gdk_monitor_is_primary(IntPtr raw);
}
