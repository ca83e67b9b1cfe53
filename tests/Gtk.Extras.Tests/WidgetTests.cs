using System.Runtime.InteropServices;

namespace Gtk.Extras.Tests;

/// <summary>Subclasses made the way the front end makes them (DebugLevelPopover, AdvancedPanedAddOverlay, CustomImageFlowBoxChild).</summary>
public class LevelPopover(Widget relativeTo) : Popover(relativeTo);
public class DropOverlay : Overlay;
public class ImageChild : FlowBoxChild;

public class WidgetTests(GtkDisplay display)
{
    [Fact]
    public async Task StackSwitchesPagesAndItsSidebarListsThem()
    {
        var stack = display.Run(() =>
        {
            var s = new Stack();
            s.AddTitled(new Label("general"), "general", "General");
            s.AddNamed(new Label("security"), "security");
            return s;
        });
        var sidebarChanged = new TaskCompletionSource();
        var (visible, name, found, sidebarList) = display.Run(() =>
        {
            var box = new Box(Orientation.Horizontal, 0);
            var sidebar = (StackSidebar)GLib.Object.GetObject(gtk_stack_sidebar_new());
            gtk_stack_sidebar_set_stack(sidebar.Handle, stack.Handle);
            box.Add(sidebar);
            box.Add(stack);
            display.Show(box);
            stack.SetVisibleChildFull("security", StackTransitionType.None);
            var list = (ListBox)((Container)((Container)sidebar.Child).Children[0]).Children[0];
            list.SelectedRowsChanged += (_, _) => sidebarChanged.TrySetResult();
            return (((Label)stack.VisibleChild).Text, stack.VisibleChildName, ((Label)stack.GetChildByName("general")).Text, list);
        });
        Assert.Equal(("security", "security", "general"), (visible, name, found));
        display.Run(() => sidebarList.Children[0].Activate());
        await sidebarChanged.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal("general", display.Run(() => stack.VisibleChildName));
    }

    [Fact]
    public void FlowBoxFiltersSortsAndSelectsItsChildren()
    {
        var (shown, order, selected, afterUnselect) = display.Run(() =>
        {
            var flow = new FlowBox { SelectionMode = SelectionMode.Multiple, MaxChildrenPerLine = 2 };
            foreach (var text in new[] { "ssh", "rdp", "vnc" })
            {
                var child = new ImageChild();
                child.Add(new Label(text));
                flow.Insert(child, -1);
            }
            display.Show(flow);
            string Text(Widget child) => ((Label)((FlowBoxChild)child).Child).Text;
            flow.FilterFunc = child => Text(child) != "rdp";
            flow.SortFunc = (a, b) => string.CompareOrdinal(Text(a), Text(b));
            flow.InvalidateFilter();
            flow.InvalidateSort();
            var shown = flow.Children.Where(c => c.ChildVisible).Select(Text).ToArray();
            var order = flow.Children.Select(Text).ToArray();
            flow.SelectAll();
            flow.UnselectChild((FlowBoxChild)flow.Children.First(c => Text(c) == "ssh"));
            var selected = flow.SelectedChildren.Select(Text).ToArray();
            flow.UnselectAll();
            return (shown, order, selected, flow.SelectedChildren.Length);
        });
        Assert.Equal(["ssh", "vnc"], shown);
        Assert.Equal(["rdp", "ssh", "vnc"], order);
        Assert.Equal(["vnc"], selected);
        Assert.Equal(0, afterUnselect);
    }

    [Fact]
    public async Task PopoversOpenNextToTheirWidgetAndMenuButtonsHoldThem()
    {
        var closed = new TaskCompletionSource();
        var (relative, position, shown, held, label) = display.Run(() =>
        {
            var button = new MenuButton { Direction = ArrowType.Up };
            display.Show(button);
            var popover = new LevelPopover(button) { Position = PositionType.Bottom, Modal = false };
            popover.Closed += (_, _) => closed.TrySetResult();
            popover.Add(new Label("level"));
            popover.Popup();
            var shown = popover.Visible;
            popover.Popdown();
            button.Popover = new PopoverMenu();
            var model = new ModelButton(gtk_model_button_new()) { Text = "Sign out" };
            return (popover.RelativeTo == button, popover.Position, shown, button.Popover is PopoverMenu, model.Text);
        });
        Assert.Equal((true, PositionType.Bottom, true, true, "Sign out"), (relative, position, shown, held, label));
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void RevealerSlidesItsChildInOverAnOverlay()
    {
        var revealer = display.Run(() =>
        {
            var overlay = new DropOverlay();
            overlay.Add(new Label("background"));
            var r = new Revealer { TransitionType = RevealerTransitionType.SlideDown };
            r.Add(new LevelBar(gtk_level_bar_new()) { Value = 0.5 });
            gtk_overlay_add_overlay(overlay.Handle, r.Handle);
            display.Show(overlay);
            r.RevealChild = true;
            return r;
        });
        display.Settle(800);
        Assert.True(display.Run(() => gtk_revealer_get_child_revealed(revealer.Handle) && revealer.Child.Allocation.Height > 0));
    }

    [DllImport("libgtk-3.so.0")] private static extern IntPtr gtk_stack_sidebar_new();
    [DllImport("libgtk-3.so.0")] private static extern void gtk_stack_sidebar_set_stack(IntPtr sidebar, IntPtr stack);
    [DllImport("libgtk-3.so.0")] private static extern IntPtr gtk_model_button_new();
    [DllImport("libgtk-3.so.0")] private static extern IntPtr gtk_level_bar_new();
    [DllImport("libgtk-3.so.0")] private static extern void gtk_overlay_add_overlay(IntPtr overlay, IntPtr widget);
    [DllImport("libgtk-3.so.0")] private static extern bool gtk_revealer_get_child_revealed(IntPtr revealer);
}
