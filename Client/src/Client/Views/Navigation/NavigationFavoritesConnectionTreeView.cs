/*
 * Shows favorite connections grouped into custom folders, with buttons to add and delete folders
 * and menu toggles for the option filter and sub-connections. It always uses the data source
 * engine. LoadFavoriteConnections rebuilds the tree from FavoriteManager and restores the
 * selection. The folder actions change the stored folders and then call it again. Each selection
 * change recomputes which folder buttons are visible and may defer focusing the selected
 * connection.
 */
using System;
using Client.Helpers;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GLib;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;
using Menu = Gtk.Menu;

namespace Client.Views.Navigation
{
    public class NavigationFavoritesConnectionTreeView : BaseView //Gtk.Box
    {
        #region Constants
        /// <summary>
        /// Tree column indexes: 1 holds the row's display name, 2 holds the row object, which is a
        /// folder for folder rows.
        /// </summary>
        private const int CONNECTIONSTORE_COLUMN_NAME = 1;
        private const int CONNECTIONSTORE_COLUMN_VALUE = 2;
        #endregion

        #region Widgets

        [Builder.Object] private readonly TreeStore connectionsStore;
        [Builder.Object] private readonly Box repositoryContainer;
        [Builder.Object] private readonly Button butNewFolder;
        [Builder.Object] private readonly Button butDeleteFolder;
        [Builder.Object] private readonly CheckMenuItem mnuApplyFilter;
        [Builder.Object] private readonly CheckMenuItem mnuShowSubConnections;
        [Builder.Object] private readonly Menu mnuSubmenu;

        #endregion

        #region Fields

        public readonly FavoriteCustomFolderManager favoriteCustomFolderManager = new FavoriteCustomFolderManager();

        #endregion

        #region Constructors

        public NavigationFavoritesConnectionTreeView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationFavoritesConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationFavoritesConnectionTreeView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuSubmenu);

            // The tree shares this view's folder manager and is put in Favorite mode so folders
            // can appear among the connections.
            this.ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.FavoriteConnection, OptionManager.OptionExtension.ConnectionFavoriteTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"), true, false)
            {
                ViewMode = ConnectionViewMode.Favorite,
                CustomFolderManager = favoriteCustomFolderManager
            };
            this.ConnectionTree.OnDoubleClick += this.OnDoubleClick;
            this.ConnectionTree.OnTreeRightClick += this.OnTreeRightClick;
            this.ConnectionTree.OnHeaderRightClick += this.OnHeaderRightClick;
            this.ConnectionTree.OnSelectionChange += this.OnSelectionChange;

            this.mnuShowSubConnections.Active = OptionManager.Options.FavoriteShowSubConnections;

            // ShowAll makes every child visible, so butDeleteFolder is hidden after it. It stays
            // hidden until OnSelectionChange recomputes it.
            this.ShowAll();

            this.ConnectionTree.EnableDragDrop();

            this.butDeleteFolder.Visible = false;
        }

        #endregion

        #region Accessors
        /// <summary>
        /// Overrides the base engine with the data source engine, and every favorites query and
        /// command here uses it.
        /// </summary>
        public override ConnectionEngine Engine
        {
            get
            {
                return EngineCurrencyManager.DataSourceEngine;
            }
        }

        public ConnectionTreeView ConnectionTree { get; }

        /// <summary>
        /// Empty when nothing is selected or when the first top-level row is selected. Null when
        /// the selected row's object is not an ICustomConnectionFolder, for example a plain
        /// connection.
        /// </summary>
        public string CurrentCustomFolder
        {
            get
            {
                var rows = this.ConnectionTree.Selection.GetSelectedRows(out var model);
                model.GetIterFirst(out var iterFirst);
                if (rows.Length == 0 || !model.GetIter(out var selectedIter, rows[0]) || iterFirst.Equals(selectedIter))
                    return string.Empty;

                return (model.GetValue(selectedIter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder)?.Name;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The filter and sub-connection flags are read from the menu items on every load, so
        /// toggling them has no effect until the next call.
        /// </summary>
        public void LoadFavoriteConnections()
        {
            this.ConnectionTree.ShowAll();

            this.ConnectionTree.UseOptionFilter = this.mnuApplyFilter.Active;
            this.ConnectionTree.IgnoreSubConnection = !this.mnuShowSubConnections.Active;

            ConnectionManager.RefreshConnections(this.Engine);

            var connectionList = FavoriteManager.GetFavoritesEx(this.Engine, FavoriteView.Favorite);
            foreach (var c in connectionList)
            {
                // Item2 of each tuple is the connection; resetting its formatted name lets the
                // tree rebuild the display text.
                c.Item2.ResetNameFormatted();
            }

            // Captured before the reload so the same connection can be reselected. With nothing
            // selected before, the first row is selected instead.
            var oldCon = this.ConnectionTree.CurrentConnection;
            this.ConnectionTree.LoadConnectionList(this.Engine, connectionList, ConnectionViewMode.Favorite);

            if (oldCon == null)
            {
                if (this.ConnectionTree.Model.GetIterFirst(out var iter))
                {
                    this.ConnectionTree.Selection.SelectIter(iter);
                }
            }
            else
            {
                this.ConnectionTree.SelectConnection(oldCon);
            }
        }
        
        /// <summary>
        /// Only saves the option; the tree picks it up through IgnoreSubConnection on the next
        /// LoadFavoriteConnections.
        /// </summary>
        private void OnShowSubConnections(object sender, EventArgs args)
        {
            OptionManager.Options.FavoriteShowSubConnections = this.mnuShowSubConnections.Active;
            OptionManager.SaveAllOptions();
        }

        private void OnApplyFilter(object sender, EventArgs args)
        {
            OptionManager.Options.FavoriteShowSubConnections = this.mnuShowSubConnections.Active;
            OptionManager.SaveAllOptions();
        }

        private void OnDoubleClick(IConnectionSource source)
        {
            if (source.CurrentConnection != null)
                ActionStateManager.OpenSessionState.ExecuteCommand(this.Engine, source);
        }

        /// <summary>
        /// The parent folder is captured before the dialog and reload change the selection. After
        /// the reload, an empty selection or one on the first row ("0") is moved to the root when
        /// there is no parent. Otherwise it moves to the first row whose name equals the parent.
        /// Foreach stops once the callback returns true.
        /// </summary>
        private void OnNewFolder(object sender, EventArgs args)
        {
            var topFolderName = this.CurrentCustomFolder;

            using var window = new NewFavoriteFolderWindow(topFolderName);

            if (window.Run() == (int)ResponseType.Ok)
            {
                FavoriteCustomFolderManager.AddFolder(topFolderName, window.Folder);
                this.LoadFavoriteConnections();
                var rows = this.ConnectionTree.Selection.GetSelectedRows();
                if (rows.Length == 0 || rows[0].ToString().Equals("0"))
                {
                    this.ConnectionTree.Model.Foreach((model, path, iter) =>
                    {
                        if (string.IsNullOrEmpty(topFolderName))
                        {
                            this.ConnectionTree.Selection.UnselectAll();
                            this.ConnectionTree.Selection.SelectPath(TreePath.NewFirst());
                            return true;
                        }

                        if (model.GetValue(iter, CONNECTIONSTORE_COLUMN_NAME) as string == topFolderName)
                        {
                            this.ConnectionTree.Selection.UnselectAll();
                            this.ConnectionTree.Selection.SelectIter(iter);
                            return true;
                        }

                        return false;
                    });
                }
            }
        }

        private void OnDeleteFolder(object sender, EventArgs args)
        {
            // Deletes whatever CurrentCustomFolder returns for the current selection, then
            // rebuilds the tree.
            FavoriteCustomFolderManager.DeleteFolder(this.CurrentCustomFolder);
            this.LoadFavoriteConnections();
        }
        
        private void OnHeaderRightClick(Gtk.TreeViewColumn column)
        {
            using TreeViewColumnMenu menu = new TreeViewColumnMenu(column, this.ConnectionTree);
            menu.Popup();
        }

        private void OnTreeRightClick(IConnectionSource source)
        {
            // A selected custom folder gets the folder menu; every other selection gets the normal
            // session menu.
            if (source is ITreeConnectionSource treeSource && !string.IsNullOrEmpty(treeSource.CurrentSelectedCustomFolder))
                SessionMenuManager.GetFavoriteCustomFolderMenu(this.Engine, source).Popup();
            else
                UIManager.SessionMenuManager.GetSessionMenu(this.Engine, source).Popup();
        }

        private void OnSelectionChange(IConnectionSource source)
        {
            // Both buttons start hidden, and only selected rows can show them again. With several
            // rows selected, the last row visited decides.
            this.butDeleteFolder.Visible = false;
            this.butNewFolder.Visible = false;
            this.ConnectionTree.Model.GetIterFirst(out var iterFirst);

            // Folder editing requires being online or writable offline, not being in limited mode,
            // and a data source that is not read-only.
            var canBeVisible = OfflineManager.IsOnlineOrWritableOffline
                                           && !RegistrationManager.IsLimitedMode(this.Engine)
                                           && !ConnectionManager.DataSource.IsReadOnly;

            this.ConnectionTree.Selection.SelectedForeach((model, path, treeIter) =>
            {
                var treeSource = model.GetValue(treeIter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder;
                // Delete is offered only for folder rows with no children; New is offered on the
                // first row (the root) or on any folder.
                this.butDeleteFolder.Visible = canBeVisible && treeSource != null && !this.ConnectionTree.Model.IterHasChild(treeIter);
                this.butNewFolder.Visible = canBeVisible && (iterFirst.Equals(treeIter) || treeSource != null);
            });

            EmbeddedViewManager.ConnectionDidChange(this.Engine, source);

            // Unlike the main tree, there is no dashboard fallback here: a connection that cannot
            // be focused is simply left alone.
            if (!OptionManager.Options.AutoFocusTabOnItemSelect)
                return;

            var connection = source.CurrentConnection;
            if (EmbeddedViewManager.IsConnectionFocused(connection))
                return;

            if (!ConnectionManager.CanFocusConnection(this.Engine, connection))
                return;

            ThreadManager.Push((() =>
            {
                ConnectionManager.FocusConnection(connection);
            }), 100);
        }

        #endregion
    }
}
