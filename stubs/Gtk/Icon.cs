// Stands in for GTK 3.24's internal GtkIcon (the arrow inside a GtkComboBox's button), which GtkSharp 3.1.2 can't
// wrap: walking a combo box's children (Container.AllChildren) meets it.
namespace Gtk;

public class Icon : Widget
{
    public Icon(IntPtr raw) : base(raw) { }
}
