/*
 * Displays the global connection tree together with a vault filter combo. The constructor fills
 * the combo with the stored GlobalVaultFilter preselected, and only then attaches its Changed
 * handler, so that initial fill does not trigger a reload. Changing the filter stores the new
 * value in the options and refreshes the tree. Selection and focus events end in HandleFocus,
 * which either focuses the dashboard or queues focusing of the connection's tab, and it reads and
 * clears CancelFocusDashboard.
 */
using System;
using Client.Helpers;
using Client.Menus;
using Client.Progress;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Dashboard;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Action = System.Action;

namespace Client.Views.Navigation
{
    public class NavigationGlobalConnectionTreeView : Box
    {
        #region Fields

        [Builder.Object] private readonly ComboBox cbDataSourceList;
        [Builder.Object] private readonly ComboBox cbGlobalVaultFilter;
        [Builder.Object] private readonly Box boxFilterContainer;
        private RepositoryEntity currentRepository;
        #endregion

        #region Properties

        /// <summary>
        /// One-shot flag that suppresses the next dashboard auto-focus in HandleFocus. It is
        /// cleared only on that path.
        /// </summary>
        public bool CancelFocusDashboard { get; set; }
        public ConnectionTreeView GlobalConnectionTree { get; }

        #endregion

        public NavigationGlobalConnectionTreeView() : this(BuilderHelper.CreateBuilder()) {
        }

        private NavigationGlobalConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationGlobalConnectionTreeView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            GlobalConnectionTree = new ConnectionTreeView(ConnectionSourceContext.TreeGlobalConnection, OptionManager.OptionExtension.ConnectionGlobalTreeListViewInfo, builder.GetRawOwnedObject("tvConnectionTree"), true) {
                ViewMode = ConnectionViewMode.Global,
            };

            // The predicate marks the entry equal to the stored filter as the one to select.
            cbGlobalVaultFilter.PopulateLocalized(p => p == OptionManager.OptionExtension.GlobalVaultFilter);
            cbGlobalVaultFilter.Changed += OnFilterChanged;
            GlobalConnectionTree.OnDoubleClick += OnDoubleClick;
            GlobalConnectionTree.OnTreeRightClick += OnTreeRightClick;
            GlobalConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
            GlobalConnectionTree.OnSelectionChange += OnSelectionChange;
            GlobalConnectionTree.OnFocusIn += OnFocusIn;
            GlobalConnectionTree.EnableDragDrop();
        }

        #region Methods

        public void LoadGlobalConnections() {
            GlobalConnectionTree.RefreshView(true);
        }

        private void OnDoubleClick(IConnectionSource source) {
            if (source.CurrentConnection is not null) {
                ActionStateManager.OpenSessionState.ExecuteCommand(source);
            }
        }

        private void OnFilterChanged(object sender, EventArgs args) {
            // The option is updated before the reload, so LoadGlobalConnections sees the new
            // filter.
            OptionManager.OptionExtension.GlobalVaultFilter = cbGlobalVaultFilter.GetSelectedValue<GlobalVaultConnectionType>();
            LoadGlobalConnections();
        }

        private void OnHeaderRightClick(TreeViewColumn column) {
            using var menu = new TreeViewColumnMenu(column, GlobalConnectionTree);
            menu.Popup();
        }

        private void OnTreeRightClick(IConnectionSource source) {
            SessionMenuManager.GetSessionMenu(source).Popup();
        }

        private void OnSelectionChange(IConnectionSource source) {
            EmbeddedViewManager.ConnectionDidChange(source);
            HandleFocus(source.CurrentConnection);
        }

        void OnFocusIn(IConnectionSource source) {
           HandleFocus(source.CurrentConnection);
        }

        /// <summary>
        /// A connection that is already focused is ignored. One that cannot be focused brings up
        /// the dashboard, if it is non-null, AutoFocusDashboard is on and the flag is unset.
        /// Otherwise focusing is queued when AutoFocusTabOnItemSelect is on.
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
                // When the queued action runs, it only focuses the content if the embedded view's
                // current connection has the same ID, and otherwise it asks ConnectionManager to
                // focus the connection.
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
