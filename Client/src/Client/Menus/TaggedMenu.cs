using System;
using Gdk;
using Gtk;
using Action = System.Action;

namespace Client.Menus
{
    /// <summary>
    /// Menu and menu item that carry an arbitrary caller-supplied object.
    /// </summary>
    public class TaggedMenu : Menu
    {
        public object Tag { get; set; }
    }

    public class TaggedMenuItem : MenuItem
    {
        public object Tag { get; set; }
    }
}
