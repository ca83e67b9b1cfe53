// Stands in for GTK 3.24's GtkListBox and GtkListBoxRow, which GtkSharp 3.1.2 lacks: wrappers over Debian's
// libgtk-3 with the members and signals the front end uses.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public delegate void ListRowActivatedHandler(object o, ListRowActivatedArgs args);
public delegate void RowSelectedHandler(object o, RowSelectedArgs args);

public class ListRowActivatedArgs : GLib.SignalArgs
{
    public ListBoxRow Row => (ListBoxRow)Args[0];
}

public class RowSelectedArgs : GLib.SignalArgs
{
    public ListBoxRow Row => (ListBoxRow)Args[0];
}

public class ListBox : Container
{
    public ListBox(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_list_box_get_type());

    public ListBoxRow SelectedRow => GLib.Object.GetObject(gtk_list_box_get_selected_row(Handle)) as ListBoxRow;

    [GLib.Signal("row-activated")]
    public event ListRowActivatedHandler RowActivated
    {
        add => AddSignalHandler("row-activated", value, typeof(ListRowActivatedArgs));
        remove => RemoveSignalHandler("row-activated", value);
    }

    [GLib.Signal("row-selected")]
    public event RowSelectedHandler RowSelected
    {
        add => AddSignalHandler("row-selected", value, typeof(RowSelectedArgs));
        remove => RemoveSignalHandler("row-selected", value);
    }

    [GLib.Signal("selected-rows-changed")]
    public event EventHandler SelectedRowsChanged
    {
        add => AddSignalHandler("selected-rows-changed", value);
        remove => RemoveSignalHandler("selected-rows-changed", value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_list_box_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_list_box_get_selected_row(IntPtr raw);
}

public class ListBoxRow : Bin
{
    public ListBoxRow(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_list_box_row_get_type());

    [DllImport(Gtk3)] private static extern IntPtr gtk_list_box_row_get_type();
}
