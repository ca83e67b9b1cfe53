// Stands in for GTK 3.24's GtkMenuButton, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class MenuButton : ToggleButton
{
    public MenuButton(IntPtr raw) : base(raw) { }

    public MenuButton() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(MenuButton)) CreateNativeObject([], []);
        else Raw = gtk_menu_button_new();
    }

    public static new GLib.GType GType => new(gtk_menu_button_get_type());

    public Menu Popup
    {
        get => GLib.Object.GetObject(gtk_menu_button_get_popup(Handle)) as Menu;
        set => gtk_menu_button_set_popup(Handle, value?.Handle ?? IntPtr.Zero);
    }

    public Popover Popover
    {
        get => GLib.Object.GetObject(gtk_menu_button_get_popover(Handle)) as Popover;
        set => gtk_menu_button_set_popover(Handle, value?.Handle ?? IntPtr.Zero);
    }

    /// <summary>The arrow's direction, which also says where the popup opens.</summary>
    public new ArrowType Direction
    {
        get => gtk_menu_button_get_direction(Handle);
        set => gtk_menu_button_set_direction(Handle, value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_menu_button_get_type();
    [DllImport(Gtk3)] private static extern ArrowType gtk_menu_button_get_direction(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_menu_button_set_direction(IntPtr raw, ArrowType direction);
    [DllImport(Gtk3)] private static extern IntPtr gtk_menu_button_new();
    [DllImport(Gtk3)] private static extern IntPtr gtk_menu_button_get_popup(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_menu_button_set_popup(IntPtr raw, IntPtr menu);
    [DllImport(Gtk3)] private static extern IntPtr gtk_menu_button_get_popover(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_menu_button_set_popover(IntPtr raw, IntPtr popover);
}
