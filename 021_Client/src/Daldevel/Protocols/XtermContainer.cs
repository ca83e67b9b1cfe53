using Gtk;

namespace Daldevel.Protocols
{
    /// <summary>
    /// The GTK windows' host of this library's terminal: the terminal's area with a vertical scroll
    /// bar on its right and a horizontal one under it. The terminal itself is the library's macOS
    /// view (an AppKit/Skia view) that GTK can't draw, so its area stays empty; the host is the GTK
    /// widget that takes the focus and the keyboard and mouse events for it.
    /// </summary>
    public class XtermContainer : EventBox
    {
        protected XtermContainer(Xterm terminal)
        {
            Terminal = terminal;
            CanFocus = true;
            Events |= Gdk.EventMask.ButtonPressMask | Gdk.EventMask.KeyPressMask | Gdk.EventMask.KeyReleaseMask | Gdk.EventMask.FocusChangeMask;

            var grid = new Grid();
            grid.Attach(new DrawingArea { Hexpand = true, Vexpand = true }, 0, 0, 1, 1);
            grid.Attach(new VScrollbar(null), 1, 0, 1, 1);
            grid.Attach(new HScrollbar(null), 0, 1, 1, 1);
            Add(grid);
        }

        public Xterm Terminal { get; }
    }
}
