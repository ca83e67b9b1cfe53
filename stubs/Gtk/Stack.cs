// Stands in for GTK 3.24's GtkStack, GtkStackSidebar and GtkStackSwitcher, which GtkSharp 3.1.2 lacks:
// wrappers over Debian's libgtk-3 with the members the front end calls.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public enum StackTransitionType { None = 0, SlideRight = 2, SlideLeft = 3, SlideUp = 4, SlideDown = 5 }

public class Stack : Container
{
    public Stack(IntPtr raw) : base(raw) { }

    public Stack() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(Stack)) CreateNativeObject([], []);
        else Raw = gtk_stack_new();
    }

    public static new GLib.GType GType => new(gtk_stack_get_type());

    public Widget VisibleChild
    {
        get => GLib.Object.GetObject(gtk_stack_get_visible_child(Handle)) as Widget;
        set => gtk_stack_set_visible_child(Handle, value?.Handle ?? IntPtr.Zero);
    }

    public string VisibleChildName
    {
        get => Marshal.PtrToStringUTF8(gtk_stack_get_visible_child_name(Handle));
        set => gtk_stack_set_visible_child_name(Handle, value);
    }

    public void AddNamed(Widget child, string name) => gtk_stack_add_named(Handle, child.Handle, name);

    public void AddTitled(Widget child, string name, string title) => gtk_stack_add_titled(Handle, child.Handle, name, title);

    public Widget GetChildByName(string name) => GLib.Object.GetObject(gtk_stack_get_child_by_name(Handle, name)) as Widget;

    public void SetVisibleChildFull(string name, StackTransitionType transition) => gtk_stack_set_visible_child_full(Handle, name, transition);

    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_new();
    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_get_visible_child(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_stack_set_visible_child(IntPtr raw, IntPtr child);
    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_get_visible_child_name(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_stack_set_visible_child_name(IntPtr raw, string name);
    [DllImport(Gtk3)] private static extern void gtk_stack_add_named(IntPtr raw, IntPtr child, string name);
    [DllImport(Gtk3)] private static extern void gtk_stack_add_titled(IntPtr raw, IntPtr child, string name, string title);
    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_get_child_by_name(IntPtr raw, string name);
    [DllImport(Gtk3)] private static extern void gtk_stack_set_visible_child_full(IntPtr raw, string name, StackTransitionType transition);
}

public class StackSidebar : Bin
{
    public StackSidebar(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_stack_sidebar_get_type());

    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_sidebar_get_type();
}

public class StackSwitcher : Box
{
    public StackSwitcher(IntPtr raw) : base(raw) { }

    public static new GLib.GType GType => new(gtk_stack_switcher_get_type());

    [DllImport(Gtk3)] private static extern IntPtr gtk_stack_switcher_get_type();
}
