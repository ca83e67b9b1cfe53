/*
 * Modal dialog for picking one session from two lists: the shared sessions of the data-source
 * engine and, when the engine supports it, the user engine's private sessions. Each list is
 * captured once in the constructor and shown in its own ConnectionTreeView on a notebook page.
 * Typing in a page's search entry rebuilds that tree from its captured list. The rebuild skips
 * Label entries and keeps sessions whose expanded name contains the text, ignoring case.
 * CurrentPage is updated on page switches and decides which tree's selection enables Ok and which
 * connection OnOk stores in SelectedSession. Double-clicks go through the Ok button, so the same
 * enabling rule applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Client.Utils;
using Client.Views.Controls;
using Client.Helpers;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{

    public class SelectSessionGlobalWindow : BaseModalDialog
    {

        /// <summary>
        /// Compared with the notebook page number received in OnModeChanged, so these must follow
        /// the page order of the builder layout.
        /// </summary>
        const int PAGE_SHAREDVAULT = 0;

        const int PAGE_PRIVATEVAULT = 1;

        #region UI Members

        [Builder.Object]
        private readonly Button butOk = null;

        [Builder.Object]
        private readonly SearchEntry txtSearch = null;

        [Builder.Object]
        private readonly SearchEntry txtSearchPrivateVault = null;

        [Builder.Object]
        private readonly Box boxCredentials = null;

        [Builder.Object]
        private readonly Box boxPrivateVault = null;

        #endregion

        /// <summary>
        /// Captured once and never refreshed from the engines; privateSessions stays null when
        /// private vaults are unsupported, which makes RefreshPrivateConnections a no-op.
        /// </summary>
        private readonly Connection[] sharedSessions;

        private readonly Connection[] privateSessions;
        
        private readonly ConnectionTreeView treeVault;

        private readonly ConnectionTreeView treePrivateVault;

        // ****************************************************************************

        public SelectSessionGlobalWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        // ****************************************************************************

        private SelectSessionGlobalWindow(Builder builder)
            : base(builder.GetRawOwnedObject("SelectSessionGlobalWindow"))
        {
            // Autoconnect fills the [Builder.Object] fields and connects the signal handlers, so
            // it must run before any field below is touched.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Each tree wraps the raw builder object whose id matches the field name.
            treeVault = new ConnectionTreeView(ConnectionSourceContext.Unknown, builder.GetRawOwnedObject(nameof(treeVault)));

            treePrivateVault = new ConnectionTreeView(ConnectionSourceContext.Personal, builder.GetRawOwnedObject(nameof(treePrivateVault)));

            treeVault.UseOptionFilter = false;
            treePrivateVault.UseOptionFilter = false;
            treePrivateVault.ViewMode = ConnectionViewMode.Chronological;
            // Both trees share the same handlers; SetControlState uses CurrentPage rather than the
            // event source to decide which tree to inspect.
            treeVault.OnDoubleClick += OnDoubleClick;
            treeVault.OnSelectionChange += OnSelectionChange;
            treePrivateVault.OnDoubleClick += OnDoubleClick;
            treePrivateVault.OnSelectionChange += OnSelectionChange;

            // When unsupported, the private page is hidden and its tree stays empty.
            if (!PrivateConnectionManager.IsSupported(Engine))
            {
                boxPrivateVault.Visible = false;
            }
            else
            {
                privateSessions = Engine.UserEngine.Sessions;
                RefreshPrivateConnections();
            }

            // CurrentPage starts at 0, so the shared tree governs the Ok button until the user
            // switches pages.
            sharedSessions = EngineCurrencyManager.DataSourceEngine.Sessions;
            RefreshConnections();
        }

        // ****************************************************************************

        public Connection SelectedSession
        {
            get;
            private set;
        }

        // ********************************************************************************

        private uint CurrentPage
        {
            get;
            set;
        }

        // ****************************************************************************

        private void OnDoubleClick(IConnectionSource source)
        {
            // Going through the button's sensitivity means double-clicking a group or the root row
            // does not close the dialog.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        // ****************************************************************************

        private void OnModeChanged(object sender, SwitchPageArgs args)
        {
            // SetControlState then re-evaluates Ok against the tree on the newly shown page.
            CurrentPage = (uint)args.PageNum;

            SetControlState();
        }

        // ****************************************************************************

        private void OnOk(object sender, EventArgs args)
        {
            // Any page number other than the two known pages yields a null selection while still
            // responding Ok.
            switch (CurrentPage)
            {
                case PAGE_SHAREDVAULT:
                    SelectedSession = treeVault.CurrentConnection;
                    break;

                case PAGE_PRIVATEVAULT:
                    SelectedSession = treePrivateVault.CurrentConnection;
                    break;

                default:
                    SelectedSession = null;
                    break;
            }

            Respond(ResponseType.Ok);
        }

        // ****************************************************************************

        private void OnSearchChange(object sender, EventArgs args)
        {
            // Handlers only react to Entry senders; other sources leave the tree unchanged.
            if (!(sender is Entry))
                return;

            RefreshConnections();
        }

        // ****************************************************************************

        private void OnPrivateSearchChange(object sender, EventArgs args)
        {
            if (!(sender is Entry))
                return;

            RefreshPrivateConnections();
        }

        // ****************************************************************************

        private void OnSelectionChange(IConnectionSource source)
        {
            SetControlState();
        }

        // ****************************************************************************

        private void RefreshConnections()
        {
            if (sharedSessions == null)
                return;

            // An empty search text matches every name, because Contains with an empty string is
            // true; for example "srv" keeps "Web SRV 01".
            var searchText = txtSearch.Text.NullToEmpty();
            var filtered = new List<Connection>();

            foreach (Connection session in sharedSessions)
            {
                if (session.ConnectionType == ConnectionType.Label)
                    continue;

                var name = session.GetNameExpanded(Engine);
                if (name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                    filtered.Add(session);
            }

            // The tree is rebuilt from scratch on every keystroke and fully expanded so that
            // matches inside groups stay visible.
            treeVault.LoadConnectionList(Engine, filtered.ToArray(), ConnectionViewMode.Default, true);
            treeVault.ExpandAll();
        }

        /// <summary>
        /// Same filtering as RefreshConnections, applied to the private list and its own search
        /// entry.
        /// </summary>
        private void RefreshPrivateConnections()
        {
            if (privateSessions == null)
                return;

            var searchText = txtSearchPrivateVault.Text.NullToEmpty();
            var filtered = new List<Connection>();

            foreach (Connection session in privateSessions)
            {
                if (session.ConnectionType == ConnectionType.Label)
                    continue;

                var name = session.GetNameExpanded(Engine);
                if (name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                    filtered.Add(session);
            }

            treePrivateVault.LoadConnectionList(Engine, filtered.ToArray(), ConnectionViewMode.Default, true);
            treePrivateVault.ExpandAll();
        }

        // ****************************************************************************

        private void SetControlState()
        {
            // For an unknown page the button keeps its previous state.
            switch (CurrentPage)
            {
                case PAGE_SHAREDVAULT:
                    // Ok is enabled only for a real connection row, not for the root or a group
                    // row.
                    butOk.Sensitive = treeVault.CurrentConnection != null && !treeVault.IsConnectionRootSelected && !treeVault.IsGroupSelected;
                    break;

                case PAGE_PRIVATEVAULT:
                    butOk.Sensitive = treePrivateVault.CurrentConnection != null && !treePrivateVault.IsConnectionRootSelected && !treePrivateVault.IsGroupSelected;
                    break;
            }
        }
    }
}
