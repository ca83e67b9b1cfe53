// Stands in for GTK 3.24's GtkRevealer, which GtkSharp 3.1.2 lacks: a wrapper over Debian's libgtk-3.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public enum RevealerTransitionType { None = 0, SlideDown = 5 }

public class Revealer : Bin
{
    public Revealer(IntPtr raw) : base(raw) { }

    public Revealer() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(Revealer)) CreateNativeObject([], []);
        else Raw = gtk_revealer_new();
    }

    public static new GLib.GType GType => new(gtk_revealer_get_type());

    public bool RevealChild
    {
        get => gtk_revealer_get_reveal_child(Handle);
        set => gtk_revealer_set_reveal_child(Handle, value);
    }

    public RevealerTransitionType TransitionType
    {
        get => gtk_revealer_get_transition_type(Handle);
        set => gtk_revealer_set_transition_type(Handle, value);
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_revealer_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_revealer_new();
    [DllImport(Gtk3)] private static extern bool gtk_revealer_get_reveal_child(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_revealer_set_reveal_child(IntPtr raw, bool reveal);
    [DllImport(Gtk3)] private static extern RevealerTransitionType gtk_revealer_get_transition_type(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_revealer_set_transition_type(IntPtr raw, RevealerTransitionType type);
}
