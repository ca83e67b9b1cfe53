// The Debian library names the stand-in's own P/Invoke declarations use.
namespace Gtk;

internal static class NativeNames
{
    public const string Gtk3 = "libgtk-3.so.0", Gdk3 = "libgdk-3.so.0", GObject = "libgobject-2.0.so.0", Gio = "libgio-2.0.so.0", GLibName = "libglib-2.0.so.0";
}
