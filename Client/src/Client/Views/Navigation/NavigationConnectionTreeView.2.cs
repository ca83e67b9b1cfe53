/*
 * Hosts the main connection tree in a GTK box loaded from a builder definition, along with a data
 * source combo and a repository switcher. The constructor routes the tree's click, selection and
 * focus events to handlers here and fills the data source and repository lists. It subscribes to
 * the combo's Changed event only afterwards, so the initial SetActiveIter in RefreshDataSources
 * does not switch data sources. Picking a row in the combo sets ConnectionManager.DataSource and
 * raises DataSourceChanged, while ChangeDatasource moves the combo to match the current data
 * source. Selection and focus both end in HandleFocus, which reads and clears the shared
 * CancelFocusDashboard flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Client.Helpers;
using Client.Menus;
using Client.Views.Controls;
using Client.Views.Dashboard;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Menu;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Action = System.Action;
using Object = System.Object;

namespace Client.Views.Navigation
{
    public class NavigationConnectionTreeView : Box
    {
        #region Fields

        /// <summary>
        /// Column indexes in the data source ListStore, whose rows are appended as image, name,
        /// data source object, so index 0 holds the image.
        /// </summary>
        private const int DATASOURCE_COLUMN_NAME = 1;
        private const int DATASOURCE_LIST_COLUMN_DATASOURCE = 2;

        private const int REPO_LIST_MODEL_NAME = 1;
        private const int REPO_LIST_MODEL_OBJECT = 2;
        private const int REPO_LIST_MODEL_CAN_FAVORITE = 3;
        private const int REPO_LIST_MODEL_FAVORITE_ICON = 4;

        [Builder.Object] private readonly Box repositoryContainer;
        [Builder.Object] private readonly ComboBox dataSourceList;
        private readonly FavoriteRepositoryMenu favoriteRepositoryMenu;
        #endregion

        #region Properties

        /// <summary>
        /// One-shot flag read by HandleFocus: when set, the next dashboard auto-focus is skipped
        /// and the flag is cleared. It is cleared only on that path, meaning a non-null connection
        /// that cannot be focused while AutoFocusDashboard is on.
        /// </summary>
        public bool CancelFocusDashboard { get; set; }
        public ConnectionTreeView ConnectionTree { get; }
        private FavoriteVaultEntity CurrentRepository => favoriteRepositoryMenu.CurrentRepository;

        #endregion

        #region Events

        /// <summary>
        /// Raised at the end of OnDataSourceChanged, after ConnectionManager.DataSource already
        /// holds the new value.
        /// </summary>
        public EventHandler DataSourceChanged;

        #endregion


        public NavigationConnectionTreeView() : this(BuilderHelper.CreateBuilder()) {
        }

        private NavigationConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationConnectionTreeView")) {
            // Autoconnect fills the [Builder.Object] fields, so it must run before
            // repositoryContainer or dataSourceList is touched below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.TreeConnection, OptionManager.OptionExtension.ConnectionTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"), true);
            ConnectionTree.OnDoubleClick += OnDoubleClick;
            ConnectionTree.OnTreeRightClick += OnTreeRightClick;
            ConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
            ConnectionTree.OnSelectionChange += OnSelectionChange;
            ConnectionTree.OnFocusIn += OnFocusIn;

            favoriteRepositoryMenu = new FavoriteRepositoryMenu(false);
            repositoryContainer.PackStart(favoriteRepositoryMenu, false, true, 0);
            // PackStart appends the menu at the end, and ReorderChild moves it to index 0 so it
            // sits first in the container.
            repositoryContainer.ReorderChild(favoriteRepositoryMenu, 0);
            ConnectionTree.EnableDragDrop();
            RefreshDataSources();
            RefreshRepositories();
            // Attached last so that RefreshDataSources and RefreshRepositories in the constructor
            // cannot trigger a data source switch.
            dataSourceList.Changed += OnDataSourceChanged;
        }

        #region Methods

        /// <summary>
        /// Walks the combo rows and stops at the first one whose ID matches
        /// ConnectionManager.DataSource.ID. If no row matches, selectedEntry stays TreeIter.Zero.
        /// Once the Changed handler is attached, a change of the active row runs
        /// OnDataSourceChanged.
        /// </summary>
        public void ChangeDatasource() {
            var selectedEntry = TreeIter.Zero;
            var connId = ConnectionManager.DataSource.ID;

            ((ListStore)dataSourceList.Model).Foreach((model, treePath, iter) => {
                var id = ((BaseConnectionDataSource)dataSourceList.Model.GetValue(iter, DATASOURCE_LIST_COLUMN_DATASOURCE)).ID;

                if (connId != id) {
                    return false;
                }

                selectedEntry = iter;
                return true;
            });

            dataSourceList.SetActiveIter(selectedEntry);
        }

        /// <summary>
        /// Rebuilds the combo from DataSourceManager.DataSources and activates the row of the
        /// current data source. If the model is not a ListStore, nothing is appended and iter falls
        /// back to TreeIter.Zero.
        /// </summary>
        public void RefreshDataSources() {
            var dsModel = dataSourceList.Model as ListStore;
            dsModel?.Clear();

            foreach (var ds in DataSourceManager.DataSources) {
                var iter = dsModel?.AppendValues(ds.ImageSmall.ToPixbuf(), ds.Name, ds) ?? TreeIter.Zero;
                if (ds.ID == ConnectionManager.DataSource.ID) {
                    dataSourceList.SetActiveIter(iter);
                }
            }
        }

        public void RefreshRepositories(bool reload = false) {
            if (reload) {
                RepositoryManager.Refresh(true);
            }

            // All four conditions must hold. For example, a single repository (Length 1) or
            // RepositoryLocation.ForceState hides the switcher.
            var visible = RepositoryManager.IsSupported()
                          && EngineCurrencyManager.CurrentUIEngine.DataSource.Security.IsRepositorySwitchSupported
                          && RepositoryManager.Repositories.Length > 1
                          && OptionManager.Options.RepositoryLocation != RepositoryLocation.ForceState;
            repositoryContainer.Visible = visible;

            // When hidden, vaults are not loaded and the favorite menu keeps its previous entries.
            if (!visible) {
                return;
            }

            RepositoryManager.LoadVaults(DataSourceManager.CurrentUIDataSource, RepositoryManager.Repositories, reload);
            favoriteRepositoryMenu.RefreshRepositories(RepositoryManager.UIEntities, reload);
        }

        private void OnDataSources(object sender, EventArgs args) {
            ActionManager.EditDataSource();
        }

        private void OnDataSourceChanged(object sender, EventArgs args) {
            // Does nothing when no row is active or while
            // DataSourceManager.DisableDataSourceChanged is set.
            if (!dataSourceList.GetActiveIter(out TreeIter iter) || DataSourceManager.DisableDataSourceChanged) {
                return;
            }

            var model = (ListStore)dataSourceList.Model;
            var ds = (BaseConnectionDataSource)model.GetValue(iter, DATASOURCE_LIST_COLUMN_DATASOURCE);

            // The previously loaded data source is cleared before the new one is assigned.
            ConnectionManager.ClearLoadedDataSource();
            ConnectionManager.DataSource = ds;

            if (ConnectionManager.IsReady && OfflineManager.IsOffline) {
                // The label is rebuilt from ds.Name rather than the cell text, so choosing the
                // same offline source twice still yields "Name (offline label)" instead of a
                // doubled suffix.
                model.SetValue(iter, DATASOURCE_COLUMN_NAME, ds.Name + " (" + UIResources.lblOffline + ")");
            }

            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDoubleClick(IConnectionSource source) {
            // A double-click on a row without a connection, such as a folder with no connection,
            // opens nothing.
            if (source.CurrentConnection is not null) {
                ActionStateManager.OpenSessionState.ExecuteCommand(source);
            }
        }

        private void OnRepositoryRefresh(object sender, EventArgs args) {
            RefreshRepositories(true);
        }

        private void OnRepositorySearch(object sender, EventArgs args) {
            // Opens the repository picker preselected on the current repository.
            var repo = ActionManager.SelectRepository(CurrentRepository?.Repository, RepositoryManager.Repositories, RegistrationManager.IsReady(), true, EngineCurrencyManager.CurrentUIEngine);

            // Returns on cancel (null) or when the same repository is chosen again, so the menu is
            // not reset needlessly.
            if (repo is null || repo.ID == CurrentRepository?.ID) {
                return;
            }
            favoriteRepositoryMenu.SetRepositoryById(sender, repo.ID);
        }

        private void OnHeaderRightClick(TreeViewColumn column) {
            // The using declaration disposes the menu when the handler returns after Popup.
            using var menu = new TreeViewColumnMenu(column, ConnectionTree);
            menu.Popup();
        }

        private void OnTreeRightClick(IConnectionSource source) {
            SessionMenuManager.GetSessionMenu(source).Popup();
        }

        private void OnSelectionChange(IConnectionSource source) {
            EmbeddedViewManager.ConnectionDidChange(source);
            HandleFocus(source.CurrentConnection);
        }

        private void OnFocusIn(IConnectionSource source) {
            HandleFocus(source.CurrentConnection);
        }

        /// <summary>
        /// Already-focused connections are left alone. Connections that cannot be focused may bring
        /// up the dashboard instead. Focusable ones are focused later, and only when
        /// AutoFocusTabOnItemSelect is on.
        /// </summary>
        private void HandleFocus(Connection connection) {
            if (EmbeddedViewManager.IsConnectionFocused(connection)) {
                return;
            }

            if (!ConnectionManager.CanFocusConnection(connection)) {
                if (connection is not null && OptionManager.Options.AutoFocusDashboard) {
                    if (!CancelFocusDashboard) {
                        EmbeddedViewManager.FocusDashboard();
                    }
                    CancelFocusDashboard = false;
                }
                return;
            }

            if (OptionManager.Options.AutoFocusTabOnItemSelect) {
                // The ID comparison runs when the queued action executes, not when it is queued,
                // so it sees the embedded view that is current at that moment. A match only
                // focuses that view's content, while a mismatch asks ConnectionManager to focus
                // the connection.
                ThreadManager.Push(() => {
                    if (EmbeddedViewManager.CurrentConnection is not null && connection is not null && EmbeddedViewManager.CurrentConnection.ID == connection.ID) {
                        EmbeddedViewManager.CurrentEmbeddedView.FocusContent();
                    } else {
                        ConnectionManager.FocusConnection(connection);
                    }
                }, 100);
            }
        }

        #endregion
    }
}
