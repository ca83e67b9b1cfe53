/*
 * Builds and maintains the macOS status-bar menu for the application. The static constructor
 * creates one shared NSMenu whose delegate rebuilds it through LoadTrayiconContextMenu each time
 * it is about to open, and setting Visible creates or removes the status item that shows that
 * menu. Group submenus are filled lazily: AddGroupMenuItems gives each group item a single dummy
 * child and a delegate whose PopulateItemGroup callback swaps the dummy for connection entries
 * built by CreateConnectionMenu. The fields _connections and _itemGroups are reset at every
 * rebuild and must be filled before CreateConnectionMenu runs, including the later calls made when
 * a group opens. The opened-session, SELROVIA, playlist, data source and vault submenus also start
 * with a placeholder and are refilled each time they open.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Forms;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
using Daldevel.Utils.Mac;
    using Foundation;

    public static class TrayiconManager
    {
        /// <summary>
        /// Marker stored in a dummy item's Object. PopulateItemGroup compares the first item of a
        /// group submenu against it to tell whether that group is still unfilled.
        /// </summary>
        internal const string DummyItemTooltip = "~~DummyItem~~";

        #region Custom menu

        /// <summary>
        /// NSMenuItem subclass that adds a check-state bool and an arbitrary payload. Every click
        /// handler here reads the payload back from the sender to learn which connection, group
        /// path, data source, vault or playlist was picked.
        /// </summary>
        public class MenuItem : NSMenuItem
        {
            /// <summary>
            /// Holds a Connection, OpenedConnection, ConnectionPlayList, BaseConnectionDataSource,
            /// RepositoryEntity, a group path string or the dummy marker. ReleaseMenuItem sets it
            /// back to null when a menu is torn down.
            /// </summary>
            private object _object;

            public MenuItem()
            {
            }

            public MenuItem(string title)
                : base(title)
            {
            }

            /// <summary>
            /// Maps onto NSMenuItem.State. Setting true gives On and false gives Off. Reading
            /// returns true only for On, so a Mixed state reads as false.
            /// </summary>
            public bool Checked
            {
                get
                {
                    return State == NSCellStateValue.On;
                }
                set
                {
                    State = value ? NSCellStateValue.On : NSCellStateValue.Off;
                }
            }

            public object Object
            {
                get
                {
                    return _object;
                }

                set
                {
                    _object = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Delegate for submenus whose items are built on demand. When AppKit is about to open the
        /// submenu, it passes the owning item to the callback, which then fills item.Submenu.
        /// </summary>
        private class TrayiconMenuDelegate : NSMenuDelegate
        {
            /// <summary>
            /// The item that owns the submenu this delegate is attached to. Callbacks reach the
            /// submenu through item.Submenu.
            /// </summary>
            private readonly MenuItem _item;
            private readonly Action<MenuItem> _menuWillOpen;

            public TrayiconMenuDelegate(MenuItem item, Action<MenuItem> menuWillOpen)
            {
                _item = item;
                _menuWillOpen = menuWillOpen;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                // The callback may be null. In that case opening the submenu changes nothing and
                // the placeholder stays in place.
                if (_menuWillOpen != null)
                {
                    _menuWillOpen(_item);
                }
            }
        }

        /// <summary>
        /// Delegate of the shared root menu. It rebuilds the whole menu on each opening, so the
        /// content follows the current options, connections and window state.
        /// </summary>
        private class RemoteDesktopManagerTrayiconMenuDelegate : NSMenuDelegate
        {
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                // While the app is locked, the menu is emptied and the main window is shown
                // instead, so no entries are offered from the status bar. The early return skips
                // the rebuild.
                if (Kernel.LockService.IsLocked)
                {
                    RemoveAllItems(_connectionMenu);
                    MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, false);
                    return;
                }

                // Passing true lets the connection tree take part in the rebuild, subject to the
                // TrayiconIncludeSessions option.
                LoadTrayiconContextMenu(true);
            }
        }

        #region Fields

        /// <summary>
        /// One menu object for the lifetime of the type. It is attached to each new status item in
        /// Visible and is cleared and refilled rather than replaced.
        /// </summary>
        static readonly NSMenu _connectionMenu;

        /// <summary>
        /// Copy of ConnectionManager.Connections taken at each rebuild. CreateConnectionMenu walks
        /// this list both for the root pass and for group submenus opened later.
        /// </summary>
        static List<Connection> _connections;
        /// <summary>
        /// Maps a group path such as "A\B" to its MenuItem. AddGroupMenuItems fills it and
        /// CreateConnectionMenu reads it to find the item that receives a connection. A new table
        /// replaces it at every rebuild.
        /// </summary>
        static Hashtable _itemGroups;
        /// <summary>
        /// Null while hidden. Visible and NotifyIcon both depend on it.
        /// </summary>
        static NSStatusItem _statusItem;
        #endregion

        #region Constructors

        /// <summary>
        /// The delegate is assigned once here, so every opening of the status-item menu goes
        /// through RemoteDesktopManagerTrayiconMenuDelegate.
        /// </summary>
        static TrayiconManager()
        {
            _connectionMenu = new NSMenu();
            _connectionMenu.Delegate = new RemoteDesktopManagerTrayiconMenuDelegate();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets if show icon
        /// </summary>
        public static bool Visible
        {
            get
            {
                return _statusItem != null;
            }

            set
            {
                // Only real transitions act. Setting true while shown, or false while hidden, does
                // nothing, so a second status item is never created.
                if (value && _statusItem == null)
                {
                    _statusItem = NSStatusBar.SystemStatusBar.CreateStatusItem(NSStatusItemLength.Variable);
                    // The image comes from the application descriptor. The menu is the shared one,
                    // which fills itself on first opening through its delegate.
                    _statusItem.Image = Kernel.ApplicationService.Descriptor.ApplicationTrayIcon.ToNSImage();
                    _statusItem.Menu = _connectionMenu;
                }
                else if (!value && _statusItem != null)
                {
                    // Removing the item from the system status bar and clearing the field lets a
                    // later Visible = true create a fresh item.
                    NSStatusBar.SystemStatusBar.RemoveStatusItem(_statusItem);
                    _statusItem = null;
                }
            }
        }

        public static NSStatusItem NotifyIcon
        {
            get
            {
                return _statusItem;
            }
        }

        #endregion

        #region Public Methods

        public static void Hide()
        {
            Visible = false;
        }

        /// <summary>
        /// Load the trayicon context menu
        /// </summary>
        /// <param name="includeConnections">Include all connection entries in the context menu</param>
        public static void LoadTrayiconContextMenu(bool includeConnections)
        {
            // Without a status item there is nothing to show, so calls made while the icon is
            // hidden return without touching the menu.
            if (NotifyIcon == null)
            {
                return;
            }

            using (DebugStopwatchManager.Create(nameof(LoadTrayiconContextMenu), true))
            {
                var menu = _connectionMenu;

                // Old items are cleared first. RemoveAllItems also drops the payloads of items
                // that have submenus.
                RemoveAllItems(menu);

                // Reset before AddGroupMenuItems, so group lookups match only items in the menu
                // being built now.
                _itemGroups = new Hashtable();
                // Copied into a new list. Later lazy group fills read this copy, not the live
                // collection.
                _connections = new List<Connection>(ConnectionManager.Connections);

                if (OptionManager.Options.TrayiconIncludeSessions && includeConnections)
                {
                    using (DebugStopwatch groupStopwatch = DebugStopwatchManager.Create("Session group list", true))
                    {
                        // Builds the group paths for the root. The source is either the tray
                        // favorites or all connections, depending on ShowOnlyFavoriteInTrayIcon.
                        // Each GroupMain has trailing backslashes trimmed, and null or empty
                        // values are dropped. For example, "Servers\Prod\" becomes "Servers\Prod".
                        var groups = GroupConnectionManager.GetConnectionGroupList(OptionManager.Options.ShowOnlyFavoriteInTrayIcon ? FavoriteManager.GetFavorites(FavoriteView.Trayicon) : ConnectionManager.Connections).Select(x => x.GroupMain?.TrimEnd('\\')).Where(x => !string.IsNullOrEmpty(x)).ToArray();

                        using (DebugStopwatchManager.Create("Build session menu", groupStopwatch, true))
                        {
                            // Adds group items at the root. Each one gets a dummy child and is
                            // filled only when it opens.
                            AddGroupMenuItems(groups, menu);
                        }
                    }

                    // Add loose connections
                    CreateConnectionMenu(null);

                    // Just above, CreateConnectionMenu(null) added the ungrouped connections at
                    // the root. The separator depends on the snapshot count, not on how many
                    // entries passed ShouldSkipConnection, so it appears whenever any connection
                    // exists.
                    if (_connections.Count > 0)
                    {
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }

                // Refresh is added whatever the options are.
                var refresh = new MenuItem(UIResources.mnuRefresh);
                refresh.Activated += RefreshClicked;
                menu.AddItem(refresh);

                menu.AddItem(NSMenuItem.SeparatorItem);

                // opened sessions
                if (OptionManager.Options.TrayiconIncludeOpenedSessions)
                {
                    // This section, and the SELROVIA, playlist and quick connect sections, appear
                    // only when their option is on and IsRemoteDesktopManager is true.
                    if (Kernel.ApplicationService.IsRemoteDesktopManager)
                    {
                        var openedSessions = new MenuItem(UIResources.mnuTrayiconOpenedSessions);
                        menu.AddItem(openedSessions);
                        if (openedSessions != null)
                        {
                            // The submenu is refilled each time it opens, so it lists the sessions
                            // open at that moment rather than at rebuild time.
                            var topMenu = new NSMenu();
                            topMenu.Delegate = new TrayiconMenuDelegate(openedSessions, item =>
                            {
                                // Clearing first keeps entries from piling up when the submenu
                                // opens repeatedly. It also removes the placeholder.
                                RemoveAllItems(item.Submenu);

                                foreach (var openConnection in OpenedConnectionManager.OpenedConnections)
                                {
                                    // Each entry carries its OpenedConnection, so
                                    // OpenSessionItemMouseUp can focus that session.
                                    var connection = new MenuItem(TrayiconManager.SafeMenuTitleString(openConnection.Title));

                                    connection.Activated += OpenSessionItemMouseUp;
                                    connection.Image = (NSImage)BusinessManager.ImageService.GetDefaultSmallImage(openConnection.ConnectionType, openConnection.ConnectionSubType);
                                    connection.Object = openConnection;

                                    item.Submenu.AddItem(connection);
                                }
                            });

                            // Empty placeholder that gives the submenu content before its first
                            // opening. The delegate removes it when the submenu opens.
                            topMenu.AddItem(new MenuItem(string.Empty));
                            openedSessions.Submenu = topMenu;
                        }

                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }


                //Most recently used connections
                if (OptionManager.Options.TrayiconIncludeSELROVIA)
                {
                    if (Kernel.ApplicationService.IsRemoteDesktopManager)
                    {
                        // Same lazy pattern as opened sessions, filled from
                        // SELROVIAConnectionManager.SELROVIADetails. The payload is the underlying
                        // Connection, so clicks go through ConnectionActivated just like tree
                        // entries.
                        var openedSessions = new MenuItem(UIResources.mnuTrayiconSELROVIA);
                        menu.AddItem(openedSessions);
                        if (openedSessions != null)
                        {
                            var topMenu = new NSMenu();
                            topMenu.Delegate = new TrayiconMenuDelegate(openedSessions, item =>
                            {
                                RemoveAllItems(item.Submenu);

                                foreach (var details in SELROVIAConnectionManager.SELROVIADetails)
                                {
                                    var connection = new MenuItem(TrayiconManager.SafeMenuTitleString(details.Connection.NameFormatted));
                                    connection.Activated += ConnectionActivated;
                                    connection.Object = details.Connection;
                                    connection.Image = details.Connection.SmallImage.ToNSImage();

                                    item.Submenu.AddItem(connection);
                                }
                            });

                            topMenu.AddItem(new MenuItem(string.Empty));
                            openedSessions.Submenu = topMenu;
                        }

                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }


                // playlist
                if (OptionManager.Options.TrayiconIncludePlayList)
                {
                    if (Kernel.ApplicationService.IsRemoteDesktopManager)
                    {
                        // Playlists, refilled on every opening. Each entry carries its
                        // ConnectionPlayList for PlayListItemMouseUp.
                        var playList = new MenuItem(UIResources.mnuTrayiconPlayList);
                        menu.AddItem(playList);
                        if (playList != null)
                        {
                            var topMenu = new NSMenu();
                            topMenu.Delegate = new TrayiconMenuDelegate(playList, item =>
                            {
                                RemoveAllItems(item.Submenu);

                                foreach (var playListConnection in PlayListManager.GetPlayLists())
                                {
                                    var playListItem = new MenuItem(TrayiconManager.SafeMenuTitleString(playListConnection.Name));
                                    playListItem.Activated += PlayListItemMouseUp;
                                    playListItem.Object = playListConnection;
                                    playListItem.Image = ImageResources.RibbonPlayListSmall.ToNSImage();

                                    item.Submenu.AddItem(playListItem);
                                }
                            });

                            topMenu.AddItem(new MenuItem(string.Empty));
                            playList.Submenu = topMenu;
                        }

                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }


                //Data Source
                NSMenuItem separatorItem = null;
                // The data source and vault sections share one separator. Whichever section
                // appears sets it, and it is added once after both, so two sections produce one
                // separator and none produce no separator.
                if (OptionManager.Options.TrayiconIncludeDataSources)
                {
                    // Needs at least two data sources. With one or none, the whole section is
                    // omitted.
                    if (DataSourceManager.DataSources.Length > 1)
                    {
                        var dataSources = new MenuItem(UIResources.mnuTrayiconDataSources);
                        menu.AddItem(dataSources);
                        if (dataSources != null)
                        {
                            var topMenu = new NSMenu();
                            topMenu.Delegate = new TrayiconMenuDelegate(dataSources, item =>
                            {
                                RemoveAllItems(item.Submenu);

                                foreach (var dataSource in DataSourceManager.DataSources)
                                {
                                    var dataSourceItem = new MenuItem(TrayiconManager.SafeMenuTitleString(dataSource.Name));
                                    dataSourceItem.Activated += ValueSourceItemMouseUp;
                                    dataSourceItem.Object = dataSource;
                                    // The current source is found by comparing with
                                    // ConnectionManager.DataSource using ==. It is then checked
                                    // and its title drawn in bold.
                                    dataSourceItem.Checked = dataSource == ConnectionManager.DataSource;
                                    dataSourceItem.Image = dataSource.ImageSmall.ToNSImage();

                                    if (dataSourceItem.Checked)
                                    {
                                        // The bold title comes from an attribute dictionary that
                                        // maps the font attribute name to the bold system font at
                                        // system size. The text stays the item's existing Title.
                                        var attrs = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize) }, new NSString[] { AppkitConstants.NSFontAttributeName });
                                        var attributedString = new NSAttributedString(dataSourceItem.Title, attrs);
                                        dataSourceItem.AttributedTitle = attributedString;
                                    }

                                    item.Submenu.AddItem(dataSourceItem);
                                }
                            });

                            topMenu.AddItem(new MenuItem(string.Empty));
                            dataSources.Submenu = topMenu;
                        }

                        separatorItem = NSMenuItem.SeparatorItem;
                    }
                }

                // Vaults
                if (OptionManager.Options.TrayiconIncludeVaults)
                {
                    // Needs more than one vault. The current vault is matched by ID against
                    // RepositoryManager.Repository, not by reference.
                    if (RepositoryManager.Repositories.Length > 1)
                    {
                        var dataSources = new MenuItem(UIResources.mnuTrayiconVaults);
                        menu.AddItem(dataSources);
                        if (dataSources != null)
                        {
                            var topMenu = new NSMenu();
                            topMenu.Delegate = new TrayiconMenuDelegate(dataSources, item =>
                            {
                                RemoveAllItems(item.Submenu);

                                foreach (var repo in RepositoryManager.Repositories)
                                {
                                    var dataSourceItem = new MenuItem(TrayiconManager.SafeMenuTitleString(repo.Name));
                                    dataSourceItem.Activated += VaultItemMouseUp;
                                    dataSourceItem.Object = repo;
                                    dataSourceItem.Checked = repo.ID == RepositoryManager.Repository.ID;

                                    if (dataSourceItem.Checked)
                                    {
                                        var attrs = NSDictionary.FromObjectsAndKeys(new NSObject[] { NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize) }, new NSString[] { AppkitConstants.NSFontAttributeName });
                                        var attributedString = new NSAttributedString(dataSourceItem.Title, attrs);
                                        dataSourceItem.AttributedTitle = attributedString;
                                    }

                                    item.Submenu.AddItem(dataSourceItem);
                                }
                            });

                            topMenu.AddItem(new MenuItem(string.Empty));
                            dataSources.Submenu = topMenu;
                        }

                        // Reuses the separator created by the data source section when it exists,
                        // so only one is added.
                        if (separatorItem == null)
                        {
                            separatorItem = NSMenuItem.SeparatorItem;
                        }
                    }
                }

                //Add Saperator
                if (separatorItem != null)
                {
                    menu.AddItem(separatorItem);
                }

                // quick connect

                if (OptionManager.Options.TrayiconIncludeQuickConnect)
                {
                    if (Kernel.ApplicationService.IsRemoteDesktopManager)
                    {
                        var quickConnect = new MenuItem(UIResources.mnuTrayiconQuickConnect);
                        menu.AddItem(quickConnect);
                        // Shows the main window first, then the quick connect prompt.
                        quickConnect.Activated += (o, args) =>
                        {
                            MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, false);
                            ActionManager.ShowQuickConnect();
                        };
                    }
                }

                // Repeats the same condition, so the separator follows the quick connect item only
                // when that item was added.
                if (OptionManager.Options.TrayiconIncludeQuickConnect)
                {
                    if (Kernel.ApplicationService.IsRemoteDesktopManager)
                    {
                        menu.AddItem(NSMenuItem.SeparatorItem);
                    }
                }


                // maximize
                if (OptionManager.Options.TrayiconIncludeMaximize)
                {
                    var maximize = new MenuItem(UIResources.mnuTrayiconMaximize);
                    menu.AddItem(maximize);
                    // Without a main form, Maximize is still added but gets no handler. Otherwise
                    // it is enabled and wired only when the window is not already zoomed.
                    if (MainWindowManager.MainForm != null)
                    {
                        var window = MainWindowManager.MainForm as NSWindowController;
                        maximize.Enabled = !window.Window.IsZoomed;
                        if (maximize.Enabled)
                        {
                            maximize.Activated += (o, args) => { MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, true); };
                        }
                    }
                }

                // restore
                if (OptionManager.Options.TrayiconIncludeRestore)
                {
                    // One slot toggles between show and hide. If the window is not the main
                    // window, the item brings it forward; otherwise the item hides the app. The
                    // label is fixed at build time, which happens on every opening.
                    var window = MainWindowManager.MainForm as NSWindowController;
                    if (window != null)
                    {
                        if (window.Window != null)
                        {
                            MenuItem menuRestore = null;
                            if (!window.Window.IsMainWindow)
                            {
                                menuRestore = new MenuItem(UIResources.mnuTrayiconShow);
                                menu.AddItem(menuRestore);

                                menuRestore.Activated += (o, args) =>
                                {
                                    // Activating the application first brings it in front of other
                                    // apps. MakeKeyAndOrderFront then raises and focuses the
                                    // window.
                                    NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
                                    window.Window.MakeKeyAndOrderFront(menuRestore);
                                };
                            }
                            else
                            {
                                menuRestore = new MenuItem(UIResources.mnuTrayiconHide);
                                menu.AddItem(menuRestore);

                                menuRestore.Activated += (o, args) =>
                                {
                                    // NSApplication.Hide hides the whole application, not only
                                    // this window.
                                    window.Window.ResignMainWindow();
                                    NSApplication.SharedApplication.Hide(menuRestore);                                    
                                };
                            }
                        }
                    }
                }

                // exit
                var exit = new MenuItem(UIResources.mnuTrayiconQuit);
                // Quit is the last item in every build.
                menu.AddItem(exit);
                exit.Activated += (o, args) => { ActionManager.ExitApplication(true); };
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks a submenu tree and clears each Object, so discarded menu items stop holding their
        /// payloads. Items that are not MenuItem come through the as-cast as null and return at the
        /// first check. The method only recurses where a submenu exists.
        /// </summary>
        internal static void ReleaseMenuItem(MenuItem menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            menuItem.Object = null;

            if (menuItem.Submenu == null)
            {
                return;
            }

            foreach (var subMenuItem in menuItem.Submenu.Items.Select(x => x as MenuItem).ToArray())
            {
                ReleaseMenuItem(subMenuItem);
            }
        }

        /// <summary>
        /// Shortens group names. Null, empty, or fewer than 30 characters come back unchanged.
        /// Otherwise the result is the first 27 characters plus "...", so a 40-character name
        /// becomes 30. AddGroupMenuItems puts the full name in the tooltip when it was shortened.
        /// </summary>
        internal static string ShortenTitle(string str, int maxLength = 30)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            if (str.Length < 30)
            {
                return str;
            }

            return str.Substring(0, 27) + "...";
        }

        /// <summary>
        /// Dummy child for lazily filled group submenus. It is recognised by its Object, since its
        /// title is empty.
        /// </summary>
        internal static MenuItem CreateDummyItem()
        {
            var item = new MenuItem(string.Empty);
            item.Object = DummyItemTooltip;
            return item;
        }

        /// <summary>
        /// Doubles each ampersand, so "A &amp; B" becomes "A &amp;&amp; B". Null or empty input
        /// passes through.
        /// </summary>
        internal static string EscapeMenuTitleString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            return str.Replace("&", "&&");
        }

        /// <summary>
        /// With null, puts the ungrouped connections from _connections at the status-item root.
        /// With a group item, adds only connections whose trimmed GroupMain equals that item's
        /// path. Each included connection's Children become a submenu under its entry. Entries are
        /// first collected per parent and then attached in a second pass.
        /// </summary>
        private static void CreateConnectionMenu(MenuItem menuItem = null)
        {
            using (DebugStopwatchManager.Create(nameof(CreateConnectionMenu), true))
            {
                // Group path stored in the item's Object, or empty for the root call. Grouped
                // connections have a non-empty GroupMain, so the root call never matches them and
                // skips them.
                string key = menuItem?.Object?.ToString() ?? string.Empty;

                // Keys are the status item for the root, or a MenuItem for a group or a parent
                // connection. Each list keeps the order of _connections.
                Dictionary<object, List<MenuItem>> tree = new Dictionary<object, List<MenuItem>>();
                foreach (var item in _connections)
                {
                    if (ShouldSkipConnection(item))
                    {
                        continue;
                    }

                    var itemMenuItem = new MenuItem(TrayiconManager.SafeMenuTitleString(item.NameFormatted))
                    {
                        Object = item
                    };
                    itemMenuItem.Activated += ConnectionActivated;
                    itemMenuItem.Image = item.SmallImage.ToNSImage();

                    // For example, "Servers\Prod\" is trimmed to "Servers\Prod", which matches the
                    // path AddGroupMenuItems stored as the group item's Object.
                    string itemGroupMain = item.GroupMain;
                    if (string.IsNullOrEmpty(itemGroupMain))
                    {
                        // Ungrouped connections belong only to the root pass, so group passes skip
                        // them.
                        if (menuItem != null)
                        {
                            continue;
                        }

                        // NotifyIcon serves as the root key. The attach pass recognises it as an
                        // NSStatusItem.
                        if (!tree.ContainsKey(NotifyIcon))
                        {
                            tree.Add(NotifyIcon, new List<MenuItem>());
                        }

                        tree[NotifyIcon].Add(itemMenuItem);
                    }
                    else
                    {
                        itemGroupMain = itemGroupMain.TrimEnd('\\');
                        if (key != itemGroupMain)
                        {
                            continue;
                        }

                        // If no group item exists for the path in _itemGroups, the connection is
                        // left out.
                        var group = _itemGroups[itemGroupMain] as MenuItem;
                        if (group == null)
                        {
                            continue;
                        }

                        if (!tree.ContainsKey(group))
                        {
                            tree.Add(group, new List<MenuItem>());
                        }

                        tree[group].Add(itemMenuItem);
                    }

                    // Children are added only when their parent was included, because a skipped
                    // parent hits continue before this loop. Each child also goes through
                    // ShouldSkipConnection.
                    foreach (var subItem in item.Children)
                    {
                        if (ShouldSkipConnection(subItem))
                        {
                            continue;
                        }

                        var subItemMenu = new MenuItem(TrayiconManager.SafeMenuTitleString(subItem.NameFormatted))
                        {
                            Object = subItem,
                        };
                        subItemMenu.Activated += ConnectionActivated;
                        subItemMenu.Image = subItem.SmallImage.ToNSImage();

                        if (!tree.ContainsKey(itemMenuItem))
                        {
                            tree.Add(itemMenuItem, new List<MenuItem>());
                        }

                        tree[itemMenuItem].Add(subItemMenu);
                    }
                }

                // MenuItem keys get a submenu if they lack one, and their entries are appended.
                // The status-item key appends to _statusItem.Menu, which is the shared root menu.
                foreach (var item in tree.Keys)
                {
                    var menuItem0 = item as MenuItem;
                    if (menuItem0 != null)
                    {
                        if (menuItem0.Submenu == null)
                        {
                            menuItem0.Submenu = new NSMenu();
                        }

                        foreach (var subItem in tree[item])
                        {
                            menuItem0.Submenu.AddItem(subItem);
                        }
                    }
                    else if (item is NSStatusItem)
                    {
                        foreach (var subItem in tree[item])
                        {
                            _statusItem.Menu.AddItem(subItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the payloads of direct items that have submenus, recursively, before removing
        /// everything. Direct items without a submenu are removed with their Object left as it was.
        /// </summary>
        private static void RemoveAllItems(NSMenu menu)
        {
            // Release all parent menu items
            foreach (NSMenuItem subMenuItem in menu.Items)
            {
                if (subMenuItem.Submenu != null)
                {
                    ReleaseMenuItem(subMenuItem as MenuItem);
                }
            }

            menu.RemoveAllItems();
        }

        /// <summary>
        /// Fills a group's submenu on its first opening. Only when the first item carries the dummy
        /// marker is that item removed and connections added. On later openings the first item is a
        /// real entry, so nothing is rebuilt. A missing or empty submenu returns at once.
        /// </summary>
        private static void PopulateItemGroup(MenuItem item)
        {
            if (item == null || item.Submenu == null || item.Submenu.Count == 0)
                return;

            var menuItems = item.Submenu.Items.Select(x => x as MenuItem).ToArray();

            if (menuItems[0].Object == null || menuItems[0].Object.ToString() != DummyItemTooltip)
            {
                return;
            }

            // Subgroup items that AddGroupMenuItems added after the dummy stay in place, and the
            // connections are appended after them.
            item.Submenu.RemoveItemAt(0);
            CreateConnectionMenu(item);
        }

        /// <summary>
        /// A group item acts only on a control-click or a right mouse-up. It clears the filter,
        /// selects the group in the main form and pops up the main form's connection context menu
        /// at the event location. A plain click does nothing here.
        /// </summary>
        private static void GroupItemActivated(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var group = menuItem.Object as string;

            // CurrentEvent is the event that triggered the menu action. It supplies both the
            // modifier keys and the event type tested below.
            var evt = AppKit.NSApplication.SharedApplication.CurrentEvent;
            if ((evt.ModifierFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask || evt.Type == NSEventType.RightMouseUp)
            {
                FilterManager.Filter = string.Empty;
                MainWindowManager.MainForm.SelectGroup(group, ConnectionRootType.Default);

                MainWindowManager.MainForm.ConnectionContextMenu.PopUpMenu(null, evt.LocationInWindow, null);
            }
        }

        /// <summary>
        /// Control-click or right mouse-up clears the filter, selects the connection in the main
        /// form and shows its context menu. Any other click opens the connection.
        /// </summary>
        private static void ConnectionActivated(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var connection = menuItem.Object as Connection;
            if (connection == null)
            {
                return;
            }

            var evt = AppKit.NSApplication.SharedApplication.CurrentEvent;
            if ((evt.ModifierFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask || evt.Type == NSEventType.RightMouseUp)
            {
                FilterManager.Filter = string.Empty;
                MainWindowManager.MainForm.SelectConnection(connection);

                MainWindowManager.MainForm.ConnectionContextMenu.PopUpMenu(null, evt.LocationInWindow, null);
            }
            else
            {
                // OpenEmbedded : we always bring window back if we select a connection from a container
                bool needCredentialTypeOpenConnection = connection.OpenEmbedded && Kernel.ConnectionTypeService.SupportEmbedded(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode)
                    ? true
                    : ConnectionDefinitionManager.IsCredentialType(connection, true);

                // True when the connection opens embedded and its type supports embedding, or when
                // IsCredentialType reports true, or when AlwaysRestoreWhenOpeningExternal is set.
                // For example, an embeddable connection with OpenEmbedded set passes regardless of
                // credential type. The same test after opening selects the connection in the main
                // form.
                if (needCredentialTypeOpenConnection || OptionManager.Options.AlwaysRestoreWhenOpeningExternal)
                {
                    MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, false);
                }

                var connectionResult = ActionManager.OpenConnection(connection, OpenConnectionMode.Default);

                if (needCredentialTypeOpenConnection || OptionManager.Options.AlwaysRestoreWhenOpeningExternal)
                {
                    MainWindowManager.MainForm.SelectConnection(connection);
                }
            }
        }

        /// <summary>
        /// With a main form, the refresh goes through its view. Without one, connections are
        /// reloaded directly. The tray menu itself is rebuilt on its next opening.
        /// </summary>
        private static void RefreshClicked(object sender, EventArgs e)
        {
            if (MainWindowManager.MainForm != null)
            {
                MainWindowManager.MainForm.RefreshView(true);
            }
            else
            {
                ConnectionManager.RefreshConnections();
            }
        }

        private static void FilterClicked(object sender, EventArgs e)
        {
            FilterPromptHelper.ShowFilterPrompt(true);
        }

        /// <summary>
        /// Leaves out connections hidden from the tray, separators, credentials unless
        /// ShowCredentialInTrayIcon is set, and non-favorites when ShowOnlyFavoriteInTrayIcon is
        /// set. It applies to top-level entries and to their children.
        /// </summary>
        private static bool ShouldSkipConnection(Connection connection)
        {
            if (!connection.ShowInTrayIcon)
                return true;

            // Separator
            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Separator)
            {
                return true;
            }

            //Settings in the config file
            if (!OptionManager.Options.ShowCredentialInTrayIcon)
            {
                if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential)
                {
                    return true;
                }
            }

            // Filter on favs
            if (OptionManager.Options.ShowOnlyFavoriteInTrayIcon)
            {
                if (!FavoriteManager.IsFavorite(connection, FavoriteView.Favorites))
                {
                    return true;
                }
            }

            return false;
        }

        #region icon menu item activated

        /// <summary>
        /// Switches the active data source. UseSilentRefresh is on only during the switch and is
        /// reset in finally even if the setter throws. Errors are logged silently instead of being
        /// shown.
        /// </summary>
        private static void ValueSourceItemMouseUp(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            try
            {
                if (menuItem.Object is BaseConnectionDataSource)
                {
                    var dataSource = menuItem.Object as BaseConnectionDataSource;
                    MainWindowManager.MainForm.UseSilentRefresh = true;
                    try
                    {
                        ConnectionManager.DataSource = dataSource;
                    }
                    finally
                    {
                        MainWindowManager.MainForm.UseSilentRefresh = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Shows the main window and then focuses the chosen open session. Errors are logged
        /// silently.
        /// </summary>
        private static void OpenSessionItemMouseUp(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            try
            {
                if (menuItem.Object is OpenedConnection)
                {
                    MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, false);
                    (menuItem.Object as OpenedConnection).Focus();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Shows the main window, then runs the selected playlist. Errors are logged silently.
        /// </summary>
        private static void PlayListItemMouseUp(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            try
            {
                if (menuItem.Object is ConnectionPlayList)
                {
                    MainWindowManager.DisplayMainWindow(Kernel.UIService.FrmMain, false);
                    PlayListManager.ExecutePlayList(menuItem.Object as ConnectionPlayList, false);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Changes vault by ID with UseSilentRefresh on, then refreshes the main form's vault list.
        /// If ChangeRepository throws, the finally resets the flag and control goes to the catch,
        /// so the list refresh is skipped.
        /// </summary>
        private static void VaultItemMouseUp(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            try
            {
                var entity = menuItem.Object as RepositoryEntity;
                if (entity != null)
                {
                    MainWindowManager.MainForm.UseSilentRefresh = true;
                    try
                    {
                        RepositoryManager.ChangeRepository(entity.ID);
                    }
                    finally
                    {
                        MainWindowManager.MainForm.UseSilentRefresh = false;
                    }

                    ((IMainForm)MainWindowManager.MainForm).RefreshRepositories();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        #endregion

        /// <summary>
        /// Creates one group item per path prefix. For "A\B\C", it makes or reuses "A", then "A\B"
        /// inside it, then "A\B\C" inside that, each keyed in _itemGroups by its full prefix. Full
        /// paths already present are skipped. Only newly created top-level items are collected, and
        /// they are added to currentMenu at the end in first-seen order.
        /// </summary>
        private static void AddGroupMenuItems(string[] cachedTree, NSMenu currentMenu)
        {
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(cachedTree))
            {
                return;
            }

            List<MenuItem> firstLevelMenu = new List<MenuItem>();

            foreach (var str in cachedTree)
            {
                if (_itemGroups.ContainsKey(str))
                {
                    continue;
                }

                var split = str.Split('\\');
                var curr = string.Empty;
                MenuItem topLevel = null;
                foreach (var subStr in split)
                {
                    // Segments are joined with a single backslash, and the first segment starts
                    // the path, so curr always matches the _itemGroups key format.
                    if (!string.IsNullOrEmpty(curr))
                    {
                        curr += @"\" + subStr;
                    }
                    else
                    {
                        curr = subStr;
                    }

                    if (_itemGroups.ContainsKey(curr))
                    {
                        topLevel = (MenuItem)_itemGroups[curr];
                    }
                    else
                    {
                        var name = TrayiconManager.SafeMenuTitleString(subStr);
                        string shortName = TrayiconManager.ShortenTitle(name, 30);

                        // The tooltip carries the full name only when it was shortened. Object
                        // holds the full path, which CreateConnectionMenu compares with trimmed
                        // GroupMain values.
                        var groupItem = new MenuItem(shortName)
                        {
                            ToolTip = name != shortName ? name : null,
                            Object = curr,
                        };

                        groupItem.Activated += GroupItemActivated;

                        groupItem.Submenu = new NSMenu();
                        // The dummy child and the delegate together make the submenu fill on its
                        // first opening through PopulateItemGroup.
                        groupItem.Submenu.AddItem(TrayiconManager.CreateDummyItem());
                        groupItem.Submenu.Delegate = new TrayiconMenuDelegate(groupItem, PopulateItemGroup);
                        // The icon comes from the group connection looked up by its full path.
                        Connection groupConnection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(curr, false);
                        groupItem.Image = ImageManager.GetSmallImage(groupConnection).ToNSImage();

                        _itemGroups.Add(curr, groupItem);

                        if (topLevel == null)
                        {
                            firstLevelMenu.Add(groupItem);
                        }
                        else
                        {
                            // A nested group goes into its parent's submenu after the dummy, and
                            // becomes the parent for the next segment.
                            topLevel.Submenu.AddItem(groupItem);
                        }
                        topLevel = groupItem;
                    }
                }
            }

            firstLevelMenu.ForEach(x => currentMenu.AddItem(x));
        }

        /// <summary>
        /// Returns its input unchanged. All menu titles in this class pass through it.
        /// </summary>
        internal static string SafeMenuTitleString(string str)
        {
            return str;
        }

        #endregion
    }
}
