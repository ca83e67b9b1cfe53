// Stands in for the GTK 3.16/3.22 signals that GtkSharp 3.1.2's ScrolledWindow and Menu lack (edge-reached,
// popped-up): GtkSharp wraps every GtkScrolledWindow and GtkMenu it meets in these subclasses, so
// Builder.Autoconnect connects the handlers a .glade file names for them.
namespace Gtk;

public delegate void EdgeReachedHandler(object o, EdgeReachedArgs args);
public delegate void PoppedUpHandler(object o, PoppedUpArgs args);

public class EdgeReachedArgs : GLib.SignalArgs
{
    public PositionType P0 => (PositionType)Convert.ToInt32(Args[0]);
}

/// <summary>The popped-up signal's rectangles and flips are not read by the front end.</summary>
public class PoppedUpArgs : GLib.SignalArgs;

public class ScrolledWindowSignals : ScrolledWindow
{
    public ScrolledWindowSignals(IntPtr raw) : base(raw) { }

    [GLib.Signal("edge-reached")]
    public event EdgeReachedHandler EdgeReached
    {
        add => AddSignalHandler("edge-reached", value, typeof(EdgeReachedArgs));
        remove => RemoveSignalHandler("edge-reached", value);
    }
}

public class MenuSignals : Menu
{
    public MenuSignals(IntPtr raw) : base(raw) { }

    [GLib.Signal("popped-up")]
    public event PoppedUpHandler PoppedUp
    {
        add => AddSignalHandler("popped-up", value, typeof(PoppedUpArgs));
        remove => RemoveSignalHandler("popped-up", value);
    }

    /// <summary>Makes GtkSharp create these subclasses for the native objects it wraps.</summary>
    internal static void Register()
    {
        GLib.GType.Register((GLib.GType)typeof(ScrolledWindow), typeof(ScrolledWindowSignals));
        GLib.GType.Register((GLib.GType)typeof(Menu), typeof(MenuSignals));
    }
}
