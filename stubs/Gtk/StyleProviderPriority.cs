// Stands in for GTK's GTK_STYLE_PROVIDER_PRIORITY_* constants, which GtkSharp 3.1.2 lacks (the front end
// names the application priority when it adds its stylesheets).
namespace Gtk;

public enum StyleProviderPriority
{
    Application = 600,
}
