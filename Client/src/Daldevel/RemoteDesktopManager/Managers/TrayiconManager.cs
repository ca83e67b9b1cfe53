/*
 * Builds and maintains the macOS status-bar icon menu. A status item created through Visible uses
 * one shared NSMenu, and that menu's delegate rebuilds the whole menu each time it opens, unless
 * the lock service reports a lock. LoadTrayiconContextMenu clears the menu and copies the
 * connection list into a static field. It then builds a tree of group items from
 * backslash-separated group paths, adds ungrouped connections at the root, and appends the
 * optional sections that the options enable. Group and section submenus start with a placeholder
 * item and an IconSubMenuDelegate that fills them when they open. The connections and groupMenus
 * fields are set during each rebuild and read later by those loaders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TrayiconManager
    {
        /// <summary>
        /// Marker stored in Object of the first item of each group submenu. LoadGroupSubMenu fills
        /// a group only while this marker is still first, so each group is populated once per
        /// rebuild.
        /// </summary>
        internal const string DummyItem = "~~DummyItem~~";
        /// <summary>
        /// The one menu attached to every status item that Visible creates. It is emptied and
        /// refilled rather than replaced, so the delegate assigned in the static constructor stays
        /// attached.
        /// </summary>
        private static readonly NSMenu iconContextMenu;
        /// <summary>
        /// Copy of ConnectionManager.Connections taken on each rebuild. Group submenus opened later
        /// list connections from this copy, as it was when the root menu opened.
        /// </summary>
        private static List<Connection> connections;
        /// <summary>
        /// Maps a trimmed group path such as A\B to the MenuItem built for that level. It is
        /// replaced on each rebuild and filled by AddConnectionIntoMenu.
        /// </summary>
        private static Hashtable groupMenus;
        /// <summary>
        /// Null while the icon is hidden; Visible and NotifyIcon both depend on this.
        /// </summary>
        private static NSStatusItem icon;

        static TrayiconManager()
        {
            iconContextMenu = new NSMenu();
            iconContextMenu.Delegate = new IconContextMenuDelegate();
        }

        /// <summary>
        /// LoadTrayiconContextMenu tests this and does nothing while it is null.
        /// </summary>
        public static NSStatusItem NotifyIcon => icon;

        public static bool Visible
        {
            get
            {
                return icon != null;
            }
            set
            { 
                // Creating the item only when none exists keeps repeated true assignments from
                // adding a second icon.
                if (value && icon == null)
                {
                    icon = NSStatusBar.SystemStatusBar.CreateStatusItem(NSStatusItemLength.Variable);
                    icon.Image = ApplicationService.Descriptor.ApplicationTrayIcon;
                    // Every status item gets the same shared menu, so its contents survive hiding
                    // and showing the icon.
                    icon.Menu = iconContextMenu;
                }
                else if (!value && icon != null)
                {
                    // The item is removed from the system status bar before the reference is
                    // dropped. The shared menu is kept for a later show.
                    NSStatusBar.SystemStatusBar.RemoveStatusItem(icon);
                    icon = null;
                }
            }
        }

        /// <summary>
        /// Same as setting Visible to false; calling it while already hidden does nothing.
        /// </summary>
        public static void Hide()
        {
            Visible = false;
        }

        private class IconContextMenuDelegate : NSMenuDelegate
        {
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            /// <summary>
            /// Runs each time the root menu opens, so the menu reflects the current options and
            /// connections. While locked, the menu is emptied and the main window is restored
            /// without maximizing, so the opened menu has no entries.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                if (LockService.IsLocked)
                {
                    ClearAllItems(iconContextMenu);
                    UIManager.RestoreApplication(UIService.FrmMain, false);
                }
                else
                {
                    LoadTrayiconContextMenu(true);
                }
            }
        }

        /// <summary>
        /// Delegate that fills a submenu on demand. When the submenu opens, it runs the stored
        /// loader with the owning item, and the loader populates that item's Submenu.
        /// </summary>
        private class IconSubMenuDelegate : NSMenuDelegate
        {
            private readonly MenuItem menuItem;
            private readonly Action<MenuItem> loadAction;

            public IconSubMenuDelegate(MenuItem menuItem, Action<MenuItem> loadAction)
            {
                this.menuItem = menuItem;
                this.loadAction = loadAction;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            /// <summary>
            /// Called on every open. Group loaders stop after the first fill because the marker is
            /// gone, while the section loaders clear and refill each time.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                if (loadAction != null)
                {
                    loadAction.Invoke(menuItem);
                }
            }
        }

        /// <summary>
        /// Menu item with a payload in Object; click handlers cast it back to a connection, data
        /// source, repository, play list, opened session, group path or the DummyItem marker.
        /// Checked maps to the AppKit on/off state.
        /// </summary>
        public class MenuItem : NSMenuItem
        {
            private object thisObject;
            public MenuItem()
            {
            }

            public MenuItem(string title) : base(title)
            {
            }

            public bool Checked
            {
                get { return State == NSCellStateValue.On; }
                set { State = value ? NSCellStateValue.On : NSCellStateValue.Off; }
            }

            public object Object { get { return thisObject; } set { thisObject = value; } }
        }
        
        /// <summary>
        /// Rebuilds the root menu from scratch, and returns at once while the icon is hidden.
        /// Order: connection groups and ungrouped connections (when the option is on and
        /// includeConnections is true), Refresh, the optional sections, quick connect, maximize,
        /// show or hide, and finally Quit.
        /// </summary>
        public static void LoadTrayiconContextMenu(bool includeConnections)
        {
            if (NotifyIcon == null)
                return;
            
            using (DebugStopwatchManager.Create(199612))
            {
                NSMenu menu = iconContextMenu;
                // Clearing first drops the payload references held by the old items and their
                // submenus before the menu is refilled.
                ClearAllItems(menu);

                // Both fields are replaced before any group item is built, since
                // AddConnectionIntoMenu and CloneSelectedMenuForLeftClick read them.
                groupMenus = new Hashtable();
                connections = new List<Connection>(ConnectionManager.Connections);

                if (OptionManager.Options.TrayiconIncludeSessions && includeConnections)
                {
                    using (DebugStopwatch stepStopwatch = DebugStopwatchManager.Create(199659))
                    {
                        // Group paths come from tile-view favorites when only favorites are shown,
                        // otherwise from all connections. A trailing backslash is trimmed so A\B\
                        // and A\B give the same key. Empty groups are dropped because ungrouped
                        // connections are added separately.
                        var groupIds = GroupConnectionManager.GetConnectionGroupList(OptionManager.Options.ShowOnlyFavoriteInTrayIcon ? FavoriteManager.GetFavorites(FavoriteView.Tile) : ConnectionManager.Connections)
                            .ToArray().Select(a => a.GroupMain?.TrimEnd('\\')).Where(a => !string.IsNullOrEmpty(a)).ToArray();
                        

                        using (DebugStopwatchManager.Create(199672, stepStopwatch))
                        {
                            AddConnectionIntoMenu(groupIds, menu);
                        }
                    }
                    
                    // With no item, only connections without a group are added, directly to the
                    // root after the group items. Grouped connections wait until their group
                    // submenu opens.
                    CloneSelectedMenuForLeftClick(null);

                    // The separator depends on the size of the whole copied list, not on how many
                    // entries passed SkipConnection.
                    if (connections.Count > 0)
                    {
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                MenuItem refreshItem = new MenuItem(UIResources.mnuRefresh);
                refreshItem.Activated += RefreshItem_Activated;

                menu.AddItem(refreshItem);
                menu.AddItem(NSMenuItem.SeparatorItem);

                if (OptionManager.Options.TrayiconIncludeOpenedSessions)
                {
                    if (ApplicationService.IsRemoteDesktopManager)
                    {

                        var openedSessionsItem = new MenuItem(UIResources.mnuTrayiconOpenedSessions);
                        menu.AddItem(openedSessionsItem);
                        if (openedSessionsItem != null)
                        {
                            // The submenu holds one empty item until its delegate runs. The loader
                            // then clears it and lists the opened sessions current at each open.
                            var openedSessionsMenu = new NSMenu();
                            openedSessionsMenu.Delegate = new IconSubMenuDelegate(openedSessionsItem, LoadTrayiconOpenedSessionContextSubMenu);
                            openedSessionsMenu.AddItem(new MenuItem(string.Empty));

                            openedSessionsItem.Submenu = openedSessionsMenu;
                        }
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                if (OptionManager.Options.TrayiconIncludeSELROVIA)
                {
                    if (ApplicationService.IsRemoteDesktopManager)
                    {

                        var selroviaItem = new MenuItem(UIResources.mnuTrayiconSELROVIA);
                        menu.AddItem(selroviaItem);
                        if (selroviaItem != null)
                        {
                            var selroviaMenu = new NSMenu();
                            // Filled on each open with SELROVIA connections, using the same
                            // placeholder pattern as opened sessions.
                            selroviaMenu.Delegate = new IconSubMenuDelegate(selroviaItem, LoadTrayiconSELROVIAContextSubMenu);
                            selroviaMenu.AddItem(new MenuItem(string.Empty));

                            selroviaItem.Submenu = selroviaMenu;
                        }
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                if (OptionManager.Options.TrayiconIncludePlayList)
                {
                    if (ApplicationService.IsRemoteDesktopManager)
                    {
                        var playListItem = new MenuItem(UIResources.mnuTrayiconPlayList);

                        menu.AddItem(playListItem);
                        if (playListItem != null)
                        {
                            var playListMenu = new NSMenu();
                            // Filled on each open with the current play lists.
                            playListMenu.Delegate = new IconSubMenuDelegate(playListItem, LoadTrayiconPlayListContextSubMenu);
                            playListMenu.AddItem(new MenuItem(string.Empty));

                            playListItem.Submenu = playListMenu;
                        }
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                // The data source and vault sections share one separator, so at most one is added
                // after them, whichever of the two appear.
                NSMenuItem separator = null;
                if (OptionManager.Options.TrayiconIncludeDataSources)
                {
                    // The data source switcher is offered only when there are at least two data
                    // sources.
                    if (DataSourceManager.DataSources.Length > 1)
                    {
                        var datasourceItem = new MenuItem(UIResources.mnuTrayiconDataSources);

                        menu.AddItem(datasourceItem);

                        if (datasourceItem != null)
                        {
                            var datasourceMenu = new NSMenu();
                            datasourceMenu.Delegate = new IconSubMenuDelegate(datasourceItem, LoadTrayiconDatasourceContextSubMenu);
                            datasourceMenu.AddItem(new MenuItem(string.Empty));

                            datasourceItem.Submenu = datasourceMenu;
                        }
                            
                        separator = NSMenuItem.SeparatorItem;
                    }
                }

                // The vault switcher likewise needs at least two repositories.
                if (OptionManager.Options.TrayiconIncludeVaults && RepositoryManager.Repositories.Length > 1)
                {
                    var repositoryItem = new MenuItem(UIResources.mnuTrayiconVaults);
                        
                    menu.AddItem(repositoryItem);

                    if (repositoryItem != null)
                    {
                        var repositoryMenu = new NSMenu();
                        repositoryMenu.Delegate = new IconSubMenuDelegate(repositoryItem, LoadTrayiconLoadRepositoryContextSubMenu);
                        repositoryMenu.AddItem(new MenuItem(string.Empty));

                        repositoryItem.Submenu = repositoryMenu;
                    }

                    if (separator == null)
                    {
                        separator = NSMenuItem.SeparatorItem;
                    }
                }


                if (separator != null)
                {
                    menu.AddItem(separator);
                }


                if (OptionManager.Options.TrayiconIncludeQuickConnect)
                {
                    if (ApplicationService.IsRemoteDesktopManager)
                    {
                        var item = new MenuItem(UIResources.mnuTrayiconQuickConnect);
                        menu.AddItem(item);
                        // Restores the main window without maximizing before showing the quick
                        // connect prompt.
                        item.Activated += delegate (object sender, EventArgs e)
                        {
                            var restored = UIManager.RestoreApplication(UIService.FrmMain, false);
                            ActionManager.ShowQuickConnect();
                        };
                    }
                }

                // Uses the same two conditions as the block above, so this separator appears only
                // when the quick connect item was added.
                if (OptionManager.Options.TrayiconIncludeQuickConnect)
                {
                    if (ApplicationService.IsRemoteDesktopManager)
                    {
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                // Maximize is disabled while the main window is already zoomed, and it gets a
                // handler only when enabled. With no main form, the item is added without a
                // handler.
                if (OptionManager.Options.TrayiconIncludeMaximize)
                {
                    MenuItem maximizeItem = new MenuItem(UIResources.mnuTrayiconMaximize);
                    menu.AddItem(maximizeItem);

                    if (UIManager.FrmMain != null)
                    {
                        NSWindowController mainFormController = UIManager.FrmMain as NSWindowController;
                        maximizeItem.Enabled = !mainFormController.Window.IsZoomed;
                        if (maximizeItem.Enabled)
                        {
                            maximizeItem.Activated += delegate (object sender, EventArgs e)
                            {
                                UIManager.RestoreApplication(UIService.FrmMain, true);
                            };
                        }
                    }
                }

                // The label follows the main window's state. Show appears when it is not the main
                // window; it activates the application and brings the window forward. Hide appears
                // otherwise; it resigns main status and hides the application. The handlers use
                // the controller captured when the menu was built.
                if (OptionManager.Options.TrayiconIncludeRestore)
                {
                    NSWindowController mainFormController = UIManager.FrmMain as NSWindowController;

                    if (mainFormController != null)
                    {
                        if (mainFormController.Window != null)
                        {
                            MenuItem visited = null;
                            if (!mainFormController.Window.IsMainWindow)
                            {
                                visited = new MenuItem(UIResources.mnuTrayiconShow);
                                menu.AddItem(visited);

                                visited.Activated += delegate (object sender, EventArgs e)
                                {
                                    NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
                                    mainFormController.Window.MakeKeyAndOrderFront(visited);
                                };                                
                            }
                            else
                            {
                                visited = new MenuItem(UIResources.mnuTrayiconHide);
                                menu.AddItem(visited);

                                visited.Activated += delegate (object sender, EventArgs e)
                                {
                                    mainFormController.Window.ResignMainWindow();
                                    NSApplication.SharedApplication.Hide(visited);

                                };
                            }
                        }
                    }
                }

                // Quit is added in every rebuild that runs, after all optional sections.
                MenuItem quitItem = new MenuItem(UIResources.mnuTrayiconQuit);
                menu.AddItem(quitItem);
                quitItem.Activated += delegate (object sender, EventArgs e)
                {
                    ActionManager.ExitApplication();
                };

            }
        }

        /// <summary>
        /// Releases payloads recursively, then empties the menu. Items with submenus go to the
        /// MenuItem overload. Plain AppKit items become null there and are skipped.
        /// </summary>
        internal static void ClearAllItems(NSMenu menu)
        {
            foreach (var item in menu.Items)
            {
                if (item.Submenu != null)
                {
                    ClearAllItems(item as MenuItem);
                }
            }

            menu.RemoveAllItems();
        }

        /// <summary>
        /// Sets the item's payload to null and recurses through its submenu, so detached items no
        /// longer hold connections or other objects. It does not remove any submenu items.
        /// </summary>
        internal static void ClearAllItems(MenuItem item)
        {
            if (item == null)
                return;
            else
            { 
                item.Object = null;
            }


            if (item == null || item.Submenu == null)
                return;
            
            foreach (var subitem in item.Submenu.Items.Select(a => a as MenuItem).ToArray())
            {
                ClearAllItems(subitem);
            }
        }

        /// <summary>
        /// Lazy loader for a group submenu. It continues only when the first item is the DummyItem
        /// marker; it then removes the marker and adds the group's connections through
        /// CloneSelectedMenuForLeftClick. Child group items are appended after the marker, so it
        /// stays first until this runs. Later opens find a real item first and return.
        /// </summary>
        private static void LoadGroupSubMenu(MenuItem item)
        {
            if (item == null || item.Submenu == null)
                return;

            if (item.Submenu.Count == 0)
                return;

            MenuItem[] subItems = item.Submenu.Items.Select(a => a as MenuItem).ToArray();
            if (subItems[0].Object == null || subItems[0].Object.ToString() != DummyItem)
                return;

            item.Submenu.RemoveItemAt(0);
            CloneSelectedMenuForLeftClick(item);
        }

        /// <summary>
        /// Creates items for connections and attaches them under their parents. Items are first
        /// collected in a dictionary keyed by the target: the status item for the root, a group
        /// MenuItem, or a connection's own item for its children. Each list is then appended in one
        /// pass. With item null, only ungrouped connections are taken. With a group item, only
        /// connections whose trimmed group equals that item's path are taken, so deeper subgroups
        /// are not included.
        /// </summary>
        private static void CloneSelectedMenuForLeftClick(MenuItem item = null)
        {
            using (DebugStopwatchManager.Create(199742))
            {
                // Empty when building the root. It never equals a non-empty group path, so grouped
                // connections are skipped in that call.
                string objectAsString = item?.Object?.ToString() ?? string.Empty;

                Dictionary<object, List<MenuItem>> items = new Dictionary<object, List<MenuItem>>();
                foreach (var con in connections)
                {
                    if (!SkipConnection(con))
                    {
                        MenuItem mi = new MenuItem(ClearSpecialCharactersForMenu(con.NameFormatted));
                        mi.Object = con;
                        mi.Activated += Item_Clicked;
                        mi.Image = con.SmallImage;

                        string groupName = con.GroupMain;

                        if (string.IsNullOrEmpty(groupName))
                        {
                            // Ungrouped connections belong only to the root, so a group fill skips
                            // them.
                            if (item != null)
                            {
                                continue;
                            }

                            // The status item is the key that stands for the root menu; its
                            // entries are added to icon.Menu below.
                            if (!items.ContainsKey(icon))
                            {
                                items.Add(icon, new List<MenuItem>());
                            }
                            items[icon].Add(mi);
                            
                        }
                        else
                        {
                            // Example: a connection in A\B\ has group A\B after trimming. It is
                            // kept only when filling the item whose Object is A\B, not the one for
                            // A.
                            groupName = groupName.TrimEnd('\\');

                            if (objectAsString != groupName)
                            {
                                continue;
                            }

                            // With no cached item, the path was not built in this rebuild, so the
                            // connection has no place and is dropped.
                            MenuItem groupMenu = groupMenus[groupName] as MenuItem;
                            if (groupMenu == null)
                            {
                                continue;
                            }

                            if (!items.ContainsKey(groupMenu))
                            {
                                items.Add(groupMenu, new List<MenuItem>());
                            }
                            items[groupMenu].Add(mi);
                        }

                        // Children are listed only for connections that passed SkipConnection.
                        // Each child is checked with the same rules and placed in a submenu under
                        // its parent's item.
                        foreach (var childConnection in con.Children)
                        {
                            if (!SkipConnection(childConnection))
                            {
                                MenuItem childconnectionItem = new MenuItem(ClearSpecialCharactersForMenu(childConnection.NameFormatted));
                                childconnectionItem.Object = childConnection;
                                childconnectionItem.Activated += Item_Clicked;
                                childconnectionItem.Image = childConnection.SmallImage;

                                if (!items.ContainsKey(mi))
                                {
                                    items.Add(mi, new List<MenuItem>());
                                }

                                items[mi].Add(childconnectionItem);
                            }
                        }
                    }
                }

                foreach (var itemKey in items.Keys)
                {
                    MenuItem mi = itemKey as MenuItem;
                    if (mi != null)
                    {
                        // A connection item has no submenu yet, so one is created. Group items
                        // already have one from AddConnectionIntoMenu.
                        if (mi.Submenu == null)
                        {
                            mi.Submenu = new NSMenu();
                        }

                        foreach (MenuItem subMenuItem in items[itemKey])
                        {
                            mi.Submenu.AddItem(subMenuItem);
                        }
                    }
                    else
                    {
                        // Root entries are appended after the group items already in the menu, so
                        // ungrouped connections follow the groups.
                        if (itemKey is NSStatusItem)
                        {
                            foreach (MenuItem subMenuItem in items[itemKey])
                            {
                                icon.Menu.AddItem(subMenuItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a connection entry. When bit 0x00040000 is set in the current event's modifier
        /// flags, or the event is a right mouse up, the filter is cleared, the connection is
        /// selected in the main window and its context menu pops up at the event location.
        /// Otherwise the connection is opened.
        /// </summary>
        private static void Item_Clicked(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;

            Connection connection = menu.Object as Connection;
            if (connection == null)
                return;

            var theEvent = NSApplication.SharedApplication.CurrentEvent;
            if ((((long)theEvent.ModifierFlags & 0x00040000) == 0x00040000) || theEvent.Type == NSEventType.RightMouseUp)
            {
                FilterManager.Filter = string.Empty;
                UIManager.FrmMain.SelectConnection(connection);
                var result = UIManager.FrmMain.ConnectionContextMenu.PopUpMenu(null, theEvent.LocationInWindow, null);
            }
            else
            {
                // The main window is restored before opening, and the connection is selected
                // afterwards, in three cases. These are: it opens embedded and its type supports
                // that, it is a credential type, or the option to always restore for external
                // sessions is on.
                var allowCredentialPrompt = (connection.OpenEmbedded && ConnectionTypeService.SupportEmbedded(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode)) || ConnectionDefinitionManager.IsCredentialType(connection, true);

                if (allowCredentialPrompt || OptionManager.Options.AlwaysRestoreWhenOpeningExternal)
                {
                    var restored = UIManager.RestoreApplication(UIService.FrmMain, false);
                }

                ActionManager.OpenConnection(connection);

                if (allowCredentialPrompt || OptionManager.Options.AlwaysRestoreWhenOpeningExternal)
                {
                    UIManager.FrmMain.SelectConnection(connection);
                }
            }
        }

        /// <summary>
        /// Leaves out connections not flagged for the tray icon and placeholders. Credentials are
        /// left out unless the option allows them. When only favorites are shown, connections that
        /// are not tree-view favorites are left out too. Anything passing every check returns
        /// false.
        /// </summary>
        private static bool SkipConnection(Connection connection)
        {
            if (!connection.ShowInTrayIcon)
                return true;

            if (connection.ConnectionType == ConnectionType.PlaceHolder)
                return true;

            if (!OptionManager.Options.ShowCredentialInTrayIcon)
            {
                if (connection.ConnectionType == ConnectionType.Credential)
                    return true;
            }

            if (OptionManager.Options.ShowOnlyFavoriteInTrayIcon)
            {
                if (!FavoriteManager.IsFavorite(connection, FavoriteView.Tree))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lists every data source on each open, clearing the old entries first. The current one is
        /// checked and drawn in bold at the system font size.
        /// </summary>
        private static void LoadTrayiconDatasourceContextSubMenu(MenuItem menuItem)
        {
            if (menuItem == null || menuItem.Submenu == null)
                return;

            ClearAllItems(menuItem.Submenu);

            foreach (BaseConnectionDataSource dataSource in DataSourceManager.DataSources)
            {
                MenuItem innerItem = new MenuItem(ClearSpecialCharactersForMenu(dataSource.Name));
                innerItem.Activated += InnerItem_Activated;
                innerItem.Object = dataSource;
                innerItem.Checked = dataSource == ConnectionManager.DataSource;
                innerItem.Image = dataSource.ImageSmall;

                if (innerItem.Checked)
                {
                    innerItem.AttributedTitle = new Foundation.NSAttributedString(innerItem.Title, Foundation.NSDictionary.FromObjectsAndKeys(new Foundation.NSObject[] { NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize) }, new Foundation.NSString[] { AppkitConstants.NSFontAttributeName })); 
                }

                menuItem.Submenu.AddItem(innerItem);
            }
        }

        /// <summary>
        /// Each entry wraps a SELROVIA detail's connection and uses the same click handler as tree
        /// connections. Modifier and right clicks therefore show the context menu here too.
        /// </summary>
        private static void LoadTrayiconSELROVIAContextSubMenu(MenuItem menuItem)
        {
            if (menuItem == null || menuItem.Submenu == null)
                return;

            ClearAllItems(menuItem.Submenu);

            foreach (SELROVIAConnectionDetail connectionDetail in SELROVIAConnectionManager.SELROVIADetails)
            {
                MenuItem innerItem = new MenuItem(ClearSpecialCharactersForMenu(connectionDetail.Connection.NameFormatted));
                innerItem.Activated += Item_Clicked;
                innerItem.Object = connectionDetail.Connection;
                innerItem.Image = connectionDetail.Connection.SmallImage;
                menuItem.Submenu.AddItem(innerItem);
            }
        }

        /// <summary>
        /// Sessions use the default image for their connection type and subtype. Activating one
        /// focuses the existing session rather than opening a new one.
        /// </summary>
        private static void LoadTrayiconOpenedSessionContextSubMenu(MenuItem menuItem)
        {
            if (menuItem == null || menuItem.Submenu == null)
                return;

            ClearAllItems(menuItem.Submenu);

            foreach (OpenedConnection connection in OpenedConnectionManager.OpenedConnections)
            {
                MenuItem innerItem = new MenuItem(ClearSpecialCharactersForMenu(connection.Title));
                innerItem.Activated += OpenedSessionitemActivated;
                innerItem.Image = BusinessManager.ImageService.GetDefaultSmallImage(connection.ConnectionType, connection.ConnectionSubType);
                innerItem.Object = connection;
                menuItem.Submenu.AddItem(innerItem);
            }
        }

        /// <summary>
        /// Every play list gets the same ribbon image; activation runs the play list in default
        /// open mode.
        /// </summary>
        private static void LoadTrayiconPlayListContextSubMenu(MenuItem menuItem)
        {
            if (menuItem == null || menuItem.Submenu == null)
                return;

            ClearAllItems(menuItem.Submenu);

            foreach (ConnectionPlayList playList in PlayListManager.GetPlayLists())
            {
                MenuItem innerItem = new MenuItem(ClearSpecialCharactersForMenu(playList.Name));
                innerItem.Activated += playListitemActivated;
                innerItem.Object = playList;
                innerItem.Image = ImageResources.RibbonPlayListSmall;
                menuItem.Submenu.AddItem(innerItem);
            }
        }

        /// <summary>
        /// The active repository is matched by ID rather than by reference, then checked and drawn
        /// in bold like the data source list.
        /// </summary>
        private static void LoadTrayiconLoadRepositoryContextSubMenu(MenuItem menuItem)
        {
            if (menuItem == null || menuItem.Submenu == null)
                return;

            ClearAllItems(menuItem.Submenu);

            foreach (var repos in RepositoryManager.Repositories)
            {
                MenuItem innerItem = new MenuItem(ClearSpecialCharactersForMenu(repos.Name));
                innerItem.Activated += InnerRepositoryItem_Activated;
                innerItem.Object = repos;
                innerItem.Checked = repos.ID == RepositoryManager.Repository.ID;
                innerItem.Image = repos.SmallImage;

                if (innerItem.Checked)
                {
                    innerItem.AttributedTitle = new Foundation.NSAttributedString(innerItem.Title, Foundation.NSDictionary.FromObjectsAndKeys(new Foundation.NSObject[] { NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize) }, new Foundation.NSString[] { AppkitConstants.NSFontAttributeName }));
                }
                menuItem.Submenu.AddItem(innerItem);
            }
        }

        /// <summary>
        /// Switches the data source. UseSilentRefresh is set around the change and reset in
        /// finally, so it is cleared even if the switch throws. Exceptions are logged silently and
        /// do not escape the menu callback.
        /// </summary>
        private static void InnerItem_Activated(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;


            try
            {
                if (menu.Object is BaseConnectionDataSource)
                {
                    var datasource = menu.Object as BaseConnectionDataSource;
                    UIManager.FrmMain.UseSilentRefresh = true;
                    try {
                        ConnectionManager.DataSource = datasource;
                    } finally { 
                        UIManager.FrmMain.UseSilentRefresh = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

        }

        /// <summary>
        /// Restores the main window before focusing the session; failures are logged silently.
        /// </summary>
        private static void OpenedSessionitemActivated(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;

            try
            {
                if (menu.Object is OpenedConnection)
                {
                    UIManager.RestoreApplication(UIService.FrmMain, false);
                    (menu.Object as OpenedConnection).Focus();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Restores the main window, then runs the play list; failures are logged silently.
        /// </summary>
        private static void playListitemActivated(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;

            try
            {
                if (menu.Object is ConnectionPlayList)
                {
                    UIManager.RestoreApplication(UIService.FrmMain, false);
                    PlayListManager.ExecutePlayList(menu.Object as ConnectionPlayList, OpenConnectionMode.Default, true);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// RefreshRepositories runs after silent refresh is turned off, and only if
        /// ChangeRepository did not throw. An exception skips it and goes to the log.
        /// </summary>
        private static void InnerRepositoryItem_Activated(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;


            try
            {
                var repository = menu.Object as Business.Entities.RepositoryEntity;

                if (repository != null)
                {
                    UIManager.FrmMain.UseSilentRefresh = true;
                    try {
                        RepositoryManager.ChangeRepository(repository.ID);
                    } finally {
                        UIManager.FrmMain.UseSilentRefresh = false;
                    }
                    
                    UIManager.FrmMain.RefreshRepositories();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

        }

        internal static string ClearSpecialCharactersForMenu(string initialString)
        {
            return initialString;
        }

        /// <summary>
        /// Shortens group names for display. Null, empty and titles under 30 characters come back
        /// unchanged. Longer titles keep their first 27 characters plus three dots; for example, a
        /// 40-character name becomes 30 characters.
        /// </summary>
        internal static string GetConnectionMenuTitle(string title, int maxTotalChar = 30)
        {
            if (string.IsNullOrEmpty(title))
            {
                return title;
            }
            else if(title.Length < 30)
            {
                return title;
            }
            else
            {
                return title.Substring(0, 27) + "...";
            }
        }

        /// <summary>
        /// Builds the group tree for the given paths. Each path is split on backslashes and walked
        /// level by level, building the cumulative path. An item already in groupMenus is reused;
        /// otherwise a new item is cached and attached to the previous level's submenu, or
        /// collected for the root at the first level. Example: A\B then A\C give one A item at the
        /// root with B and C beneath it.
        /// </summary>
        internal static void AddConnectionIntoMenu(string[] groupNames, NSMenu groupMenu)
        {

            // Null or empty input adds nothing. groupMenus must already be set by
            // LoadTrayiconContextMenu.
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(groupNames))
                return;


            List<MenuItem> parentItems = new List<MenuItem>();



            foreach (string groupName in groupNames)
            {
                // A path already built is skipped whole, whether it was listed twice or created as
                // an ancestor of an earlier path.
                if (groupMenus.ContainsKey(groupName))
                    continue;


                string[] levels = groupName.Split('\\');

                string concatLevel = string.Empty;

                MenuItem previousMenuLevel = null;
                foreach (string level in levels)
                {
                    if (!string.IsNullOrEmpty(concatLevel))
                    {
                        concatLevel = $"{concatLevel}\\{level}";
                    }
                    else
                    {
                        concatLevel = level;
                    }

                    MenuItem cachedMenuItem = groupMenus[concatLevel] as MenuItem;
                    if (cachedMenuItem != null)
                    {
                        previousMenuLevel = cachedMenuItem;
                        continue;
                    }

                    var title = ClearSpecialCharactersForMenu(level);
                    var displayText = GetConnectionMenuTitle(title);

                    MenuItem mi = new MenuItem(displayText);

                    // The tooltip carries the full name only when the display text was shortened.
                    mi.ToolTip = title == displayText ? null : title;
                    // The cumulative path is stored so LoadGroupSubMenu,
                    // CloneSelectedMenuForLeftClick and Item_Activated can match this group.
                    mi.Object = concatLevel;

                    mi.Activated += Item_Activated;
                    mi.Submenu = new NSMenu();
                    // The marker keeps the submenu unfilled until its first open; child group
                    // items added later go after it.
                    mi.Submenu.AddItem(GetDummyMenuItem());
                    mi.Submenu.Delegate = new IconSubMenuDelegate(mi, LoadGroupSubMenu);
                    Connection group = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(concatLevel);
                    mi.Image = ImageManager.GetSmallImage(group);

                    groupMenus.Add(concatLevel, mi);
                    if (previousMenuLevel == null)
                    {
                        parentItems.Add(mi);
                    }
                    else
                    {
                        previousMenuLevel.Submenu.AddItem(mi);
                    }

                    previousMenuLevel = mi;
                }
            }

            // Top-level items are added to the menu only after every path is processed, in
            // first-seen order.
            parentItems.ForEach(item => groupMenu.AddItem(item));
        }

        /// <summary>
        /// Group items react only to a click with bit 0x00040000 set or a right mouse up. They then
        /// select the group by its path and show the connection context menu; a plain click does
        /// nothing here.
        /// </summary>
        private static void Item_Activated(object sender, EventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;


            string group = menu.Object as string;

            var theEvent = NSApplication.SharedApplication.CurrentEvent;
            if ((((long)theEvent.ModifierFlags & 0x00040000) == 0x00040000) || theEvent.Type == NSEventType.RightMouseUp)
            {
                FilterManager.Filter = string.Empty;
                UIManager.FrmMain.SelectGroup(group, ConnectionRootType.Group);
                var result = UIManager.FrmMain.ConnectionContextMenu.PopUpMenu(null, theEvent.LocationInWindow, null);
            }
        }

        /// <summary>
        /// The Object value, not the empty title, is what LoadGroupSubMenu checks to recognize the
        /// marker.
        /// </summary>
        internal static NSMenuItem GetDummyMenuItem()
        {
            return new MenuItem(string.Empty) { Object = DummyItem };
        }

        /// <summary>
        /// Refreshes through the main window when it exists, otherwise reloads connections
        /// directly.
        /// </summary>
        private static void RefreshItem_Activated(object sender, EventArgs e)
        {
            if (UIManager.FrmMain != null)
            {
                UIManager.FrmMain.RefreshView(true);
            }
            else
            {
                ConnectionManager.RefreshConnections();
            }
        }

        private static void FilterLabelItem_Activated(object sender, EventArgs e)
        {
            FilterPromptHelper.ShowFilterPrompt(true);
        }

    }
}
