/*
 * Shows the personal (private) vault in a connection tree with drag and drop. It opens entries on
 * double-click and shows session or column menus on right-click. LoadPersonalConnections refreshes
 * the private vault engine, picks which entries to show based on policy, marks expired entries,
 * and loads them into the tree. Selection changes go to the embedded view manager, which may focus
 * the dashboard or the connection's tab depending on options.
 */
using Client.Menus;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System.Collections.Generic;
using System.Linq;
using Client.Views.Controls;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Views.Navigation
{
    public class NavigationPersonalConnectionTreeView : BaseView
    {
        public NavigationPersonalConnectionTreeView() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private NavigationPersonalConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject(
            nameof(NavigationPersonalConnectionTreeView)))
        {
            // autoconnect controls with variables
            builder.Autoconnect(this);

            // translate controls
            Helpers.BuilderHelper.Translate(this);

            // instantiate UI controls
            ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.PersonalVault,
                OptionManager.OptionExtension.ConnectionPrivateTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"), true, false)
            {
                ViewMode = ConnectionViewMode.AllSessions,
            };

            // Handlers are attached once, in the constructor; the tree raises them for user
            // actions.
            ConnectionTree.OnDoubleClick += OnDoubleClick;
            ConnectionTree.OnTreeRightClick += OnTreeRightClick;
            ConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
            ConnectionTree.OnSelectionChange += OnSelectionChange;
            ConnectionTree.EnableDragDrop();
        }

        #region Properties

        /// <summary>
        /// Always the private vault engine from EngineCurrencyManager, read on each access.
        /// </summary>
        public override ConnectionEngine Engine => EngineCurrencyManager.PrivateVaultEngine;

        public ConnectionTreeView ConnectionTree { get; }

        #endregion

        #region API

        /// <summary>
        /// The engine is refreshed before the tree loads it, so the entries below come from the
        /// refreshed state.
        /// </summary>
        public void LoadPersonalConnections()
        {
            PrivateConnectionManager.Refresh(this.Engine);
            ConnectionTree.LoadEngine(this.Engine);

            List<Connection> connections;

            // When the engine is private and policy allows only credentials there, only credential
            // entries and groups are shown; otherwise every connection of the engine is shown.
            if (Engine.IsPrivate && PolicyManager.Policy.OnlyAllowCredentialsInPrivateVault)
            {
                connections = Engine.CredentialsAndCredentialDataEntries.ToList();
                connections.AddRange(Engine.Groups);
            }
            else
            {
                connections = Engine.Connections.ToList();
            }

            foreach (Connection connection in connections)
            {
                // Only expired entries whose status is still the default get the fixed status
                // identifier below. Entries with any other status keep it.
                if (connection.IsExpired && Daldevel.RemoteDesktopManager.Managers.ConnectionStatusManager.IsDefault(connection))
                {
                    connection.Status = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
                    // Called right after the status change so that the connection's formatted name
                    // is reset along with it.
                    connection.ResetNameFormatted();
                }
            }
            ConnectionTree.LoadConnectionList(this.Engine, connections.ToArray(), ConnectionViewMode.AllSessions, true);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Does nothing when the double-click is not on an entry.
        /// </summary>
        private void OnDoubleClick(IConnectionSource source)
        {
            if (source.CurrentConnection != null)
            {
                ActionStateManager.OpenSessionState.ExecuteCommand(this.Engine, source);
            }
        }

        private void OnHeaderRightClick(TreeViewColumn column)
        {
            // The column menu is disposed when the using block ends.
            using (var em = new TreeViewColumnMenu(column, ConnectionTree))
            {
                em.Popup();
            }
        }

        private void OnTreeRightClick(IConnectionSource source)
        {
            UIManager.SessionMenuManager
                .GetSessionMenu(Engine, source)
                .Popup();
        }

        private void OnSelectionChange(IConnectionSource source)
        {
            EmbeddedViewManager.ConnectionDidChange(Engine, source);

            Connection connection = source.CurrentConnection;

            if (EmbeddedViewManager.IsConnectionFocused(connection))
            {
                return;
            }

            // For a non-null connection that cannot be focused, the dashboard is focused when
            // AutoFocusDashboard is on. This tree has no one-shot cancel flag.
            if (!Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CanFocusConnection(Engine, connection))
            {
                if (connection != null && OptionManager.Options.AutoFocusDashboard)
                {
                    EmbeddedViewManager.FocusDashboard();
                }

                return;
            }

            if (OptionManager.Options.AutoFocusTabOnItemSelect)
            {
                // Focusing is queued through ThreadManager.Push instead of running inline in the
                // selection handler.
                ThreadManager.Push(() =>
                {
                    Daldevel.RemoteDesktopManager.Managers.ConnectionManager.FocusConnection(connection);
                }, 100);
            }
        }

        #endregion
    }
}
