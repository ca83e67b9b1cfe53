// Stands in for GTK 3.24's GtkFlowBox and GtkFlowBoxChild, which GtkSharp 3.1.2 lacks: wrappers over
// Debian's libgtk-3 with the members, signals and callbacks the front end uses.
using System.Runtime.InteropServices;
using static Gtk.NativeNames;

namespace Gtk;

public delegate bool FlowBoxFilterFunc(FlowBoxChild child);
public delegate int FlowBoxSortFunc(FlowBoxChild child1, FlowBoxChild child2);
public delegate void ChildActivatedHandler(object o, ChildActivatedArgs args);

public class ChildActivatedArgs : GLib.SignalArgs
{
    public FlowBoxChild Child => (FlowBoxChild)Args[0];
}

public class FlowBox : Container
{
    public FlowBox(IntPtr raw) : base(raw) { }

    public FlowBox() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(FlowBox)) CreateNativeObject([], []);
        else Raw = gtk_flow_box_new();
    }

    public static new GLib.GType GType => new(gtk_flow_box_get_type());

    public bool ActivateOnSingleClick
    {
        get => gtk_flow_box_get_activate_on_single_click(Handle);
        set => gtk_flow_box_set_activate_on_single_click(Handle, value);
    }

    public Orientation Orientation
    {
        get => gtk_orientable_get_orientation(Handle);
        set => gtk_orientable_set_orientation(Handle, value);
    }

    public bool Homogeneous
    {
        get => gtk_flow_box_get_homogeneous(Handle);
        set => gtk_flow_box_set_homogeneous(Handle, value);
    }

    public uint MaxChildrenPerLine
    {
        get => gtk_flow_box_get_max_children_per_line(Handle);
        set => gtk_flow_box_set_max_children_per_line(Handle, value);
    }

    public uint RowSpacing
    {
        get => gtk_flow_box_get_row_spacing(Handle);
        set => gtk_flow_box_set_row_spacing(Handle, value);
    }

    public SelectionMode SelectionMode
    {
        get => gtk_flow_box_get_selection_mode(Handle);
        set => gtk_flow_box_set_selection_mode(Handle, value);
    }

    public FlowBoxChild[] SelectedChildren
    {
        get
        {
            var list = gtk_flow_box_get_selected_children(Handle);
            var children = new List<FlowBoxChild>();
            for (var node = list; node != IntPtr.Zero; node = Marshal.ReadIntPtr(node, IntPtr.Size))
                children.Add((FlowBoxChild)GLib.Object.GetObject(Marshal.ReadIntPtr(node)));
            g_list_free(list);
            return children.ToArray();
        }
    }

    /// <summary>Shows only the children for which the function returns true; null shows all.</summary>
    public FlowBoxFilterFunc FilterFunc
    {
        set
        {
            unsafe
            {
                if (value == null) gtk_flow_box_set_filter_func(Handle, null, IntPtr.Zero, null);
                else gtk_flow_box_set_filter_func(Handle, &Filter, Callbacks.Keep(value), &Callbacks.Release);
            }
        }
    }

    /// <summary>Orders the children by the function; null keeps the order they were added in.</summary>
    public FlowBoxSortFunc SortFunc
    {
        set
        {
            unsafe
            {
                if (value == null) gtk_flow_box_set_sort_func(Handle, null, IntPtr.Zero, null);
                else gtk_flow_box_set_sort_func(Handle, &Sort, Callbacks.Keep(value), &Callbacks.Release);
            }
        }
    }

    public void Insert(Widget widget, int position) => gtk_flow_box_insert(Handle, widget.Handle, position);

    public void InvalidateFilter() => gtk_flow_box_invalidate_filter(Handle);

    public void InvalidateSort() => gtk_flow_box_invalidate_sort(Handle);

    public void SelectAll() => gtk_flow_box_select_all(Handle);

    public void SelectChild(FlowBoxChild child) => gtk_flow_box_select_child(Handle, child.Handle);

    public void UnselectAll() => gtk_flow_box_unselect_all(Handle);

    public void UnselectChild(FlowBoxChild child) => gtk_flow_box_unselect_child(Handle, child.Handle);

    [GLib.Signal("child-activated")]
    public event ChildActivatedHandler ChildActivated
    {
        add => AddSignalHandler("child-activated", value, typeof(ChildActivatedArgs));
        remove => RemoveSignalHandler("child-activated", value);
    }

    [GLib.Signal("selected-children-changed")]
    public event EventHandler SelectedChildrenChanged
    {
        add => AddSignalHandler("selected-children-changed", value);
        remove => RemoveSignalHandler("selected-children-changed", value);
    }

    [UnmanagedCallersOnly]
    private static int Filter(IntPtr child, IntPtr data) =>
        Callbacks.Get<FlowBoxFilterFunc>(data)((FlowBoxChild)GLib.Object.GetObject(child)) ? 1 : 0;

    [UnmanagedCallersOnly]
    private static int Sort(IntPtr child1, IntPtr child2, IntPtr data) =>
        Callbacks.Get<FlowBoxSortFunc>(data)((FlowBoxChild)GLib.Object.GetObject(child1), (FlowBoxChild)GLib.Object.GetObject(child2));

    [DllImport(Gtk3)] private static extern IntPtr gtk_flow_box_get_type();
    [DllImport(Gtk3)] private static extern IntPtr gtk_flow_box_new();
    [DllImport(Gtk3)] private static extern Orientation gtk_orientable_get_orientation(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_orientable_set_orientation(IntPtr raw, Orientation value);
    [DllImport(Gtk3)] private static extern bool gtk_flow_box_get_activate_on_single_click(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_set_activate_on_single_click(IntPtr raw, bool value);
    [DllImport(Gtk3)] private static extern bool gtk_flow_box_get_homogeneous(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_set_homogeneous(IntPtr raw, bool value);
    [DllImport(Gtk3)] private static extern uint gtk_flow_box_get_max_children_per_line(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_set_max_children_per_line(IntPtr raw, uint value);
    [DllImport(Gtk3)] private static extern uint gtk_flow_box_get_row_spacing(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_set_row_spacing(IntPtr raw, uint value);
    [DllImport(Gtk3)] private static extern SelectionMode gtk_flow_box_get_selection_mode(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_set_selection_mode(IntPtr raw, SelectionMode mode);
    [DllImport(Gtk3)] private static extern IntPtr gtk_flow_box_get_selected_children(IntPtr raw);
    [DllImport(Gtk3)] private static extern unsafe void gtk_flow_box_set_filter_func(IntPtr raw, delegate* unmanaged<IntPtr, IntPtr, int> func, IntPtr data, delegate* unmanaged<IntPtr, void> destroy);
    [DllImport(Gtk3)] private static extern unsafe void gtk_flow_box_set_sort_func(IntPtr raw, delegate* unmanaged<IntPtr, IntPtr, IntPtr, int> func, IntPtr data, delegate* unmanaged<IntPtr, void> destroy);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_insert(IntPtr raw, IntPtr widget, int position);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_invalidate_filter(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_invalidate_sort(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_select_all(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_select_child(IntPtr raw, IntPtr child);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_unselect_all(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_flow_box_unselect_child(IntPtr raw, IntPtr child);
    [DllImport(GLibName)] private static extern void g_list_free(IntPtr list);
}

public class FlowBoxChild : Bin
{
    public FlowBoxChild(IntPtr raw) : base(raw) { }

    public FlowBoxChild() : base(IntPtr.Zero)
    {
        if (GetType() != typeof(FlowBoxChild)) CreateNativeObject([], []);
        else Raw = gtk_flow_box_child_new();
    }

    public static new GLib.GType GType => new(gtk_flow_box_child_get_type());

    public bool IsSelected => gtk_flow_box_child_is_selected(Handle);

    [DllImport(Gtk3)] private static extern IntPtr gtk_flow_box_child_get_type();
    [DllImport(Gtk3)] private static extern bool gtk_flow_box_child_is_selected(IntPtr child);
    [DllImport(Gtk3)] private static extern IntPtr gtk_flow_box_child_new();
}
