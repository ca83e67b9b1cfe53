// Stands in for GTK 3.24's GtkLevelBar, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class LevelBar : Widget
{
    public LevelBar(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_level_bar_get_type());

    public double Value
    {
        get => gtk_level_bar_get_value(Handle);
        set => gtk_level_bar_set_value(Handle, value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_level_bar_get_type();
    [DllImport(Gtk3)] private static extern double gtk_level_bar_get_value(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_level_bar_set_value(IntPtr raw, double value);
}
