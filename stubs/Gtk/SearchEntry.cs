// Stands in for GTK 3.24's GtkSearchEntry, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class SearchEntry : Entry
{
    public SearchEntry(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_search_entry_get_type());

    /// <summary>Raised a short while after the text changes, once typing pauses.</summary>
    [GLib.Signal("search-changed")]
    public event EventHandler SearchChanged
    {
        add => AddSignalHandler("search-changed", value);
        remove => RemoveSignalHandler("search-changed", value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_search_entry_get_type();
}
