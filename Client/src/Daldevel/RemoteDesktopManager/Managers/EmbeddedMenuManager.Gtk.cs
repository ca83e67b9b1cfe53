namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections.Generic;
    using global::Client;
    using global::Client.Utils;
    using global::Client.Views.Embedded;
    using Gtk;

    /// <summary>
    /// The GTK session tabs' side of EmbeddedMenuManager: the manager is the macOS one, whose items
    /// are IToolStripMenuItem, so the GTK views get a Gtk.Menu built from those items, as
    /// EmbeddedViewManagerGtk is for EmbeddedViewManager.
    /// </summary>
    internal static class EmbeddedMenuManagerGtk
    {
        extension(EmbeddedMenuManager manager)
        {
            /// <summary>
            /// The actions menu of an embedded view: the manager's items with their current
            /// states, the view's special commands under the special-command item (hidden when the
            /// view offers none).
            /// </summary>
            public Menu GetActionsMenu(ConnectionEngine engine, BaseEmbeddedView embeddedView)
            {
                EngineCurrencyManager.AssertNotNull(ref engine, true);

                manager.SetControlStates();

                Menu menu = new Menu { Visible = true, Sensitive = true };
                var specialCommands = embeddedView.GetSpecialCommands();
                FillMenu(menu, manager.Menus, manager.MnuSpecialCommand, specialCommands);

                // Each special command is forced visible and sensitive, and runs under its Name.
                foreach (var item in specialCommands)
                {
                    item.Visible = true;
                    item.Sensitive = true;
                    item.Activated += (sender, args) =>
                    {
                        if (sender is MenuItem menuItem)
                        {
                            embeddedView.ExecuteSpecialCommand(menuItem.Name);
                        }
                    };
                }

                WidgetUtils.SetSeparatorStates(menu);
                return menu;
            }
        }

        private static void FillMenu(Menu menu, IEnumerable<IToolStripMenuItem> items, IToolStripMenuItem specialCommandItem, MenuItem[] specialCommands)
        {
            foreach (var item in items)
            {
                if (item == null)
                    continue;

                if (item.IsSeparatorItem)
                {
                    menu.Append(new SeparatorMenuItem { Visible = true });
                    continue;
                }

                var menuItem = new MenuItem(item.Text) { Name = item.Name ?? string.Empty, Visible = item.Visible, Sensitive = item.Enabled };

                if (ReferenceEquals(item, specialCommandItem))
                {
                    var subMenu = new Menu();
                    foreach (var command in specialCommands)
                        subMenu.Append(command);
                    menuItem.Submenu = subMenu;
                    menuItem.Visible = specialCommands.Length != 0;
                }
                else if (item.DropDownItems != null && item.DropDownItems.Count != 0)
                {
                    var subMenu = new Menu();
                    FillMenu(subMenu, item.DropDownItems, specialCommandItem, specialCommands);
                    menuItem.Submenu = subMenu;
                }
                else
                {
                    // The item's own command runs, as a click on the macOS menu item would.
                    var source = item;
                    menuItem.Activated += (sender, args) => source.Command?.Handler?.Invoke(source, EventArgs.Empty);
                }

                menu.Append(menuItem);
            }
        }
    }
}
