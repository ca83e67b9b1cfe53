// Stands in for GTK 3.24's internal GtkIcon (the arrow inside a GtkComboBox's button), which GtkSharp 3.1.2 can't
// wrap: walking a combo box's children (Container.AllChildren) meets it, and GtkSharp's lookup of "GtkIcon" finds its
// own static Gtk.Icon (the icon sizes), which has no handle constructor. The GType maps here once a builder (the combo
// box's template) resolves it.
using System.Runtime.InteropServices;

namespace Gtk;

public class Icon : Widget
{
    private static bool mapped;

    public Icon(IntPtr raw) : base(raw) { }

    internal static void Map(IntPtr gtype, IntPtr name)
    {
        if (mapped || Marshal.PtrToStringUTF8(name) != "GtkIcon") return;
        mapped = true;
        GLib.GType.Register(new GLib.GType(gtype), typeof(Icon));
    }
}
