// Stands in for GTK 3.24's GtkPopover, GtkPopoverMenu and GtkModelButton, which GtkSharp 3.1.2 lacks:
// wrappers over Debian's libgtk-3 with the members the front end calls.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public class Popover : Bin
{
    public Popover(IntPtr raw) : base(raw) { }

    public Popover(Widget relativeTo) : base(IntPtr.Zero)
    {
        if (GetType() == typeof(Popover))
        {
            Raw = gtk_popover_new(relativeTo?.Handle ?? IntPtr.Zero);
            return;
        }
        CreateNativeObject([], []);
        RelativeTo = relativeTo;
    }

    public static new GLib.GType GType => new(gtk_popover_get_type());

    public Widget RelativeTo
    {
        get => GLib.Object.GetObject(gtk_popover_get_relative_to(Handle)) as Widget;
        set => gtk_popover_set_relative_to(Handle, value?.Handle ?? IntPtr.Zero);
    }

    public PositionType Position
    {
        get => gtk_popover_get_position(Handle);
        set => gtk_popover_set_position(Handle, value);
    }

    public bool Modal
    {
        get => gtk_popover_get_modal(Handle);
        set => gtk_popover_set_modal(Handle, value);
    }

    /// <summary>The rectangle of RelativeTo that the popover points at.</summary>
    public Gdk.Rectangle PointingTo
    {
        get
        {
            gtk_popover_get_pointing_to(Handle, out var rect);
            return rect;
        }
        set => gtk_popover_set_pointing_to(Handle, in value);
    }

    public void Popup() => gtk_popover_popup(Handle);

    public void Popdown() => gtk_popover_popdown(Handle);

    [GLib.Signal("closed")]
    public event EventHandler Closed
    {
        add => AddSignalHandler("closed", value);
        remove => RemoveSignalHandler("closed", value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_popover_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_popover_new(IntPtr relativeTo);
    [DllImport(Gtk3)] private static extern IntPtr gtk_popover_get_relative_to(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_popover_set_relative_to(IntPtr raw, IntPtr relativeTo);
    [DllImport(Gtk3)] private static extern PositionType gtk_popover_get_position(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_popover_set_position(IntPtr raw, PositionType position);
    [DllImport(Gtk3)] private static extern bool gtk_popover_get_modal(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_popover_set_modal(IntPtr raw, bool modal);
    [DllImport(Gtk3)] private static extern bool gtk_popover_get_pointing_to(IntPtr raw, out Gdk.Rectangle rect);
    [DllImport(Gtk3)] private static extern void gtk_popover_set_pointing_to(IntPtr raw, in Gdk.Rectangle rect);
    [DllImport(Gtk3)] private static extern void gtk_popover_popup(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_popover_popdown(IntPtr raw);
}

public class PopoverMenu : Popover
{
    public PopoverMenu(IntPtr raw) : base(raw) { }

    public PopoverMenu() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(PopoverMenu)) CreateNativeObject([], []);
        else Raw = gtk_popover_menu_new();
    }

    public static new GLib.GType GType => new(gtk_popover_menu_get_type());

    [DllImport(Gtk3)] private static extern IntPtr gtk_popover_menu_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_popover_menu_new();
}

public class ModelButton : Button
{
    public ModelButton(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_model_button_get_type());

    /// <summary>The "text" property: the button's label.</summary>
    public string Text
    {
        get { using var value = GetProperty("text"); return (string)value.Val; }
        set { using var text = new GLib.Value(value); SetProperty("text", text); }
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_model_button_get_type();
}
