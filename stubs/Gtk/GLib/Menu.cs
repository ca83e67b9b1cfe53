// Stands in for GIO's GMenu and GMenuItem, which GtkSharp 3.1.2 lacks: wrappers over Debian's libgio-2.0.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace GLib;

public class Menu : Object
{
    public Menu(IntPtr raw) : base(raw) { }

    public Menu() : base(IntPtr.Zero) => Raw = g_menu_new();

    public static new GType GType => new(g_menu_get_type());

    /// <summary>Appends a copy of the item.</summary>
    public void AppendItem(MenuItem item) => g_menu_append_item(Handle, item.Handle);

    [DllImport(Gio)] private static extern IntPtr g_menu_get_type();
    [DllImport(Gio)] private static extern IntPtr g_menu_new();
    [DllImport(Gio)] private static extern void g_menu_append_item(IntPtr raw, IntPtr item);
}

public class MenuItem : Object
{
    public MenuItem(IntPtr raw) : base(raw) { }

    public MenuItem(string label, string detailedAction) : base(IntPtr.Zero) => Raw = g_menu_item_new(label, detailedAction);

    public static new GType GType => new(g_menu_item_get_type());

    public IIcon Icon
    {
        set => g_menu_item_set_icon(Handle, value?.Handle ?? IntPtr.Zero);
    }

    public void SetAttributeValue(string attribute, Variant value) => g_menu_item_set_attribute_value(Handle, attribute, value?.Handle ?? IntPtr.Zero);

    [DllImport(Gio)] private static extern IntPtr g_menu_item_get_type();
    [DllImport(Gio)] private static extern IntPtr g_menu_item_new(string label, string detailedAction);
    [DllImport(Gio)] private static extern void g_menu_item_set_icon(IntPtr raw, IntPtr icon);
    [DllImport(Gio)] private static extern void g_menu_item_set_attribute_value(IntPtr raw, string attribute, IntPtr value);
}
