// Stands in for GTK 3.24's GtkOverlay, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class Overlay : Bin
{
    public Overlay(IntPtr raw) : base(raw) { }

    public Overlay() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(Overlay)) CreateNativeObject([], []);
        else Raw = gtk_overlay_new();
    }

    public static new GLib.GType GType => new(gtk_overlay_get_type());

    public void AddOverlay(Widget widget) => gtk_overlay_add_overlay(Handle, widget.Handle);

    [DllImport(Gtk3)] private static extern IntPtr gtk_overlay_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_overlay_new();
    [DllImport(Gtk3)] private static extern void gtk_overlay_add_overlay(IntPtr overlay, IntPtr widget);
}
