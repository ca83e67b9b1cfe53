/*
 * Shows the favorite connections in a ConnectionTreeView in Favorite mode, along with custom
 * folders, new/delete folder buttons and filter menu items. LoadFavoriteConnections applies the
 * menu toggles to the tree, reloads the favorites and restores the selected connection, or selects
 * the first row if none was selected. Selection changes recompute which folder buttons are visible
 * from the selected row and the current write permissions, then notify the embedded view and may
 * queue a focus of the connection. Folder creation and deletion both go through
 * LoadFavoriteConnections, and creation afterwards re-selects the parent folder.
 */
using System;
using Client.Helpers;
using Client.Menus;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Menu;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Microsoft.IdentityModel.Tokens;
using Action = System.Action;
using Object = GLib.Object;

namespace Client.Views.Navigation
{
    public class NavigationFavoritesConnectionTreeView : Box
    {
        #region Readonly Fields

        /// <summary>
        /// Handed to the tree as its CustomFolderManager in the constructor.
        /// </summary>
        public readonly FavoriteCustomFolderManager favoriteCustomFolderManager = new FavoriteCustomFolderManager();

        #endregion

        #region Constants

        /// <summary>
        /// Column indexes in the tree model: the name column holds a string, and the value column
        /// holds the row object, which may be an ICustomConnectionFolder.
        /// </summary>
        private const int CONNECTIONSTORE_COLUMN_NAME = 1;
        private const int CONNECTIONSTORE_COLUMN_VALUE = 2;

        #endregion

        #region Fields

        [Builder.Object] private readonly TreeStore connectionsStore;
        [Builder.Object] private readonly Box repositoryContainer;
        [Builder.Object] private readonly Button butNewFolder;
        [Builder.Object] private readonly Button butDeleteFolder;

        [Builder.Object] private readonly CheckMenuItem mnuApplyFilter;
        [Builder.Object] private readonly CheckMenuItem mnuShowSubConnections;

        [Builder.Object] private readonly Menu mnuSubmenu;

        #endregion

        #region Properties

        public ConnectionTreeView ConnectionTree { get; }

        public string CurrentCustomFolder {
            get {
                // Returns an empty string when nothing is selected, when the path cannot be
                // resolved, or when the first row is selected. Otherwise it returns the folder's
                // Name, or null when the selected row is not a folder. For example, selecting a
                // connection row yields null, not an empty string.
                var rows = ConnectionTree.Selection.GetSelectedRows(out var model);
                model.GetIterFirst(out var first);

                if (rows.Length == 0 || !model.GetIter(out var iter, rows[0]) || first.Equals(iter)) {
                    return string.Empty;
                }

                return (model.GetValue(iter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder)?.Name;
            }
        }

        #endregion

        public NavigationFavoritesConnectionTreeView() : this(BuilderHelper.CreateBuilder()) {
        }

        private NavigationFavoritesConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationFavoritesConnectionTreeView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(mnuSubmenu);

            ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.TreeFavoriteConnection, OptionManager.OptionExtension.ConnectionFavoriteTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"), true) {
                ViewMode = ConnectionViewMode.Favorite,
                CustomFolderManager = favoriteCustomFolderManager,
            };
            ConnectionTree.OnDoubleClick += OnDoubleClick;
            ConnectionTree.OnTreeRightClick += OnTreeRightClick;
            ConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
            ConnectionTree.OnSelectionChange += OnSelectionChange;

            // Restores the saved option. It takes effect on the tree only when
            // LoadFavoriteConnections copies it into IgnoreSubConnection.
            mnuShowSubConnections.Active = OptionManager.Options.FavoriteShowSubConnections;

            // ShowAll runs before the delete button is hidden, so that button starts invisible
            // until OnSelectionChange shows it.
            ShowAll();
            ConnectionTree.EnableDragDrop();

            butDeleteFolder.Visible = false;
        }

        #region Methods

        public void LoadFavoriteConnections() {
            ConnectionTree.ShowAll();

            // Both toggles are applied here, so a menu change is reflected only on the next load.
            ConnectionTree.UseOptionFilter = mnuApplyFilter.Active;
            ConnectionTree.IgnoreSubConnection = !mnuShowSubConnections.Active;
            ConnectionManager.RefreshConnections();

            var arrayConnection = FavoriteManager.GetFavorites();

            foreach (var conn in arrayConnection) {
                conn.ResetNameFormatted();
            }

            // Captured before LoadConnectionList replaces the rows, so the same connection can be
            // re-selected afterwards.
            Connection currentConnection = ConnectionTree.CurrentConnection;

            ConnectionTree.LoadConnectionList(arrayConnection, ConnectionViewMode.Favorite, true);

            // With no previous connection, the first row is selected if the model has any rows.
            if (currentConnection == null) {
                if (ConnectionTree.Model.GetIterFirst(out var iter)) {
                    ConnectionTree.Selection.SelectIter(iter);
                }
            } else {
                ConnectionTree.SelectConnection(currentConnection);
            }
        }

        private void OnShowSubConnections(object sender, EventArgs args) {
            // Persists the option right away. The tree itself changes on the next
            // LoadFavoriteConnections.
            OptionManager.Options.FavoriteShowSubConnections = mnuShowSubConnections.Active;
            OptionManager.SaveAllOptions();
        }

        private void OnApplyFilter(object sender, EventArgs args) {
            OptionManager.Options.FavoriteShowSubConnections = mnuShowSubConnections.Active;
            OptionManager.SaveAllOptions();
        }

        private void OnDoubleClick(IConnectionSource source) {
            if (source.CurrentConnection is not null) {
                ActionStateManager.OpenSessionState.ExecuteCommand(source);
            }
        }

        private void OnNewFolder(object sender, EventArgs args) {
            // The parent folder name is captured before the dialog opens. It can be empty (first
            // row or nothing selected) or null (a non-folder row).
            String folderSelected = CurrentCustomFolder;

            var window = new NewFavoriteFolderWindow(folderSelected);

            if (window.Run() == (int)ResponseType.Ok) {
                FavoriteCustomFolderManager.AddFolder(folderSelected, window.Folder);
                LoadFavoriteConnections();

                // After the reload, the parent folder is re-selected only when nothing is selected
                // or the first row ("0") is selected.
                var selectedRows = ConnectionTree.Selection.GetSelectedRows();
                if (selectedRows.Length == 0 || selectedRows[0].ToString().Equals("0")) {
                    // Foreach stops at the first row for which the callback returns true. An empty
                    // or null parent selects the first row, and otherwise the first row whose name
                    // cell equals the parent name is selected.
                    ConnectionTree.Model.Foreach((model, path, iter) => {
                        if (folderSelected.IsNullOrEmpty()) {
                            ConnectionTree.Selection.UnselectAll();
                            ConnectionTree.Selection.SelectPath(TreePath.NewFirst());

                            return true;
                        } else if ((model.GetValue(iter, CONNECTIONSTORE_COLUMN_NAME) as string) == folderSelected) {
                            ConnectionTree.Selection.UnselectAll();
                            ConnectionTree.Selection.SelectIter(iter);
                            return true;
                        }

                        return false;
                    });
                }
            }

            // The dialog is disposed whatever response it returned.
            window.Dispose();
        }

        private void OnDeleteFolder(object sender, EventArgs args) {
            // OnSelectionChange shows this button only for a folder row without children.
            FavoriteCustomFolderManager.DeleteFolder(CurrentCustomFolder);
            LoadFavoriteConnections();
        }

        private void OnHeaderRightClick(TreeViewColumn column) {
            using var menu = new TreeViewColumnMenu(column, ConnectionTree);
            menu.Popup();
        }

        private void OnTreeRightClick(IConnectionSource source) {
            var customFolderSource = source as ITreeConnectionSource;

            // A non-empty selected custom folder gets the folder menu, while any other row, or a
            // source that is not an ITreeConnectionSource, gets the session menu.
            if (customFolderSource is not null && !customFolderSource.CurrentSelectedCustomFolder.IsNullOrEmpty()) {
                SessionMenuManager.GetFavoriteCustomFolderMenu(source).Popup();
            } else {
                SessionMenuManager.GetSessionMenu(source).Popup();
            }
        }

        private void OnSelectionChange(IConnectionSource source) {
            ICustomConnectionFolder folder = null;

            // Both buttons start hidden, so an empty selection leaves them hidden. With several
            // selected rows each row overwrites the result, so the last row visited decides.
            butDeleteFolder.Visible = false;
            butNewFolder.Visible = false;

            ConnectionTree.Model.GetIterFirst(out var first);

            ConnectionTree.Selection.SelectedForeach((model, path, treeIter) => {
                folder = model.GetValue(treeIter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder;

                // Delete requires a writable online or offline state, no limited mode, a data
                // source that is not read-only, and a folder row without children.
                butDeleteFolder.Visible = OfflineManager.IsOnlineOrWritableOffline
                                          && !RegistrationManager.IsLimitedMode()
                                          && !ConnectionManager.DataSource.IsReadOnly
                                          && folder is not null
                                          && !ConnectionTree.Model.IterHasChild(treeIter);

                // New folder requires the same write conditions, and the row must be either the
                // first row or a folder.
                butNewFolder.Visible = OfflineManager.IsOnlineOrWritableOffline
                                       && !RegistrationManager.IsLimitedMode()
                                       && !ConnectionManager.DataSource.IsReadOnly
                                       && (first.Equals(treeIter) || folder is not null);
            });

            EmbeddedViewManager.ConnectionDidChange(source);

            // Unlike the other trees, there is no dashboard fallback here: without
            // AutoFocusTabOnItemSelect nothing is focused.
            if (!OptionManager.Options.AutoFocusTabOnItemSelect) {
                return;
            }

            var connection = source.CurrentConnection;

            if (EmbeddedViewManager.IsConnectionFocused(connection)) {
                return;
            }

            if (!ConnectionManager.CanFocusConnection(connection)) {
                return;
            }

            // The connection is focused later through ThreadManager.Push rather than inside the
            // selection handler.
            ThreadManager.Push(() => {
                ConnectionManager.FocusConnection(connection);
            }, 100);
        }

        #endregion
    }
}
