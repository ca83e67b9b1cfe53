using AppKit;

namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// The services layer's helpers as the front end calls them (Services.Extensions.X): the outline
/// selection moves a search field hands on, and the core's image as a GTK pixbuf.
/// </summary>
public static class Extensions
{
    public static void SelectNext(NSOutlineView view, bool extend, bool wrap) => view?.SelectNext(extend, wrap);

    public static void SelectPrevious(NSOutlineView view, bool extend, bool wrap) => view?.SelectPrevious(extend, wrap);

    public static Gdk.Pixbuf ToPixbuf(Daldevel.Drawing.Image image) => Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(image);
}
