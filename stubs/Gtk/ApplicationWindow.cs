// Stands in for GTK 3.24's GtkApplicationWindow, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class ApplicationWindow : Window
{
    public ApplicationWindow(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_application_window_get_type());

    [DllImport(Gtk3)] private static extern IntPtr gtk_application_window_get_type();
}
