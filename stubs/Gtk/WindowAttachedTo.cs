// Stands in for GTK 3.4's gtk_window_get/set_attached_to, which GtkSharp 3.1.2's Window lacks: an extension
// property that calls Debian's libgtk-3 directly.
using System.Runtime.InteropServices;
using Gtk;
using static Gtk.NativeNames;

// In the global namespace, as GtkSharp 3.24's instance members are found without a using directive.
public static class WindowAttachedTo
{
    extension(Window window)
    {
        /// <summary>The widget the window is attached to (its position and stacking follow it); null for none.</summary>
        public Widget AttachedTo
        {
            get => GLib.Object.GetObject(gtk_window_get_attached_to(window.Handle)) as Widget;
            set => gtk_window_set_attached_to(window.Handle, value?.Handle ?? IntPtr.Zero);
        }
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_window_get_attached_to(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_window_set_attached_to(IntPtr raw, IntPtr widget);
}
