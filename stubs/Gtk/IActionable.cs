// Stands in for GTK 3.4's GtkActionable, the interface GtkSharp 3.24 gives the widgets that can take an action
// (Button, MenuItem, ...). GtkSharp 3.1.2's widget classes can't be made to implement a new interface, so here
// it is a handle on such a widget: any Widget converts to it, and it converts back to its Widget.
namespace Gtk;

public sealed class IActionable
{
    private readonly Widget widget;

    private IActionable(Widget widget) => this.widget = widget;

    public static implicit operator IActionable(Widget widget) => widget == null ? null : new IActionable(widget);

    public static explicit operator Widget(IActionable actionable) => actionable?.widget;
}
