// Stands in for GTK 3.24's GtkHeaderBar, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class HeaderBar : Container
{
    public HeaderBar(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_header_bar_get_type());

    public string Title
    {
        get => Marshal.PtrToStringUTF8(gtk_header_bar_get_title(Handle));
        set => gtk_header_bar_set_title(Handle, value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_header_bar_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_header_bar_get_title(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_header_bar_set_title(IntPtr raw, string title);
}
