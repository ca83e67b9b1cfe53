/*
 * Drives the credential dashboard. At nib load it sets a split-view delegate, embeds an action
 * panel of Edit-menu buttons, configures a list of referring entries, and registers its tabs. The
 * tabs are overview, referenced-by, handbook, and logs in the enterprise edition only. The
 * referenced-by list is filled through LoadLinkedConnection, which asks the data source engine for
 * linked entries and hands them to the list. LoadOptions and SaveOptions restore and persist the
 * divider position and the selected tab. alt_button is pointed again at the custom clipboard menu
 * item when the view appears and when a Username credential is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localization.Csv;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Visitors;
using Daldevel.Resources;

using MobileCoreServices;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardCredentialViewController : BaseDashboardViewController
    {
        #region Controller

        #region Properties

        public bool ShowSubConnections
        {
            get { return true; }
        }

        // These controllers are so simple we can just create them and keep them around instead of
        // worrying about lazy instancing (loading/unloading from parent view), injection or similar.
        readonly ActionPanelViewController action_panel_view_controller = new ActionPanelViewController();

        /// <summary>
        /// Built from the stored list-view settings for this dashboard; AwakeFromNib then applies
        /// the remaining display settings before its view becomes a tab page.
        /// </summary>
        readonly ConnectionListViewController linkedList = new ConnectionListViewController(OptionExtension.DashboardCredentialListViewInfo);

        readonly ConnectionHandbookViewController handbook_view_controller = new ConnectionHandbookViewController();

        /// <summary>
        /// RefreshLogs later passes the current connection to this controller each time the logs
        /// tab loads.
        /// </summary>
        readonly ConnectionLogListViewController logListViewController = new ConnectionLogListViewController(new Connection());

        /// <summary>
        /// Kept so ViewWillAppear and ConnectionDidChange can assign the current
        /// MnuClipboardCustom1 item to this button.
        /// </summary>
        ActionPanelViewController.DashboardButton alt_button;

        /// <summary>
        /// Holds the array that LoadLinkedConnections most recently gave to linkedList.
        /// </summary>
        Connection[] linkedConnectionsInDataSource;

        /// <summary>
        /// Narrows base.View to the nib's DashboardCredentialView; the cast throws if the loaded
        /// view is of another type.
        /// </summary>
        new public DashboardCredentialView View
        {
            get { return (DashboardCredentialView)base.View; }
        }

        #endregion Properties

        public DashboardCredentialViewController (IntPtr handle)
            : base (handle)
        {
        }
 
        [Export ("initWithCoder:")]
        public DashboardCredentialViewController(NSCoder coder)
            : base(coder)
        {
        }

        public DashboardCredentialViewController ()
            : base( nameof(DashboardCredentialViewController) )
        {
        }

        public override void AwakeFromNib()
        {
            // The delegate keeps the actions pane at a fixed size while the split view resizes.
            splitview.Delegate = new MyNSSplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            boxActions.ModernVisualEffect();

            // The panel view becomes a subview before its constraints are reset against the
            // container, since Auto Layout constraints need both views in one hierarchy.
            cvActionPanelContainer.AddSubview(action_panel_view_controller.View);
            action_panel_view_controller.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            // These list settings are applied before any connections are loaded into it below.
            linkedList.ShowGroups = false;
            linkedList.BorderType = NSBorderType.BezelBorder;
            linkedList.ShowSubConnectionParentName = true;
            linkedList.UseOptionFilter = false;
            linkedList.AllowCredentials = false;

            var viewPasswordTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuPasswordView);
            
            alt_button = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuClipboardCustom1);
            var checkOutTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuCheckOut);
            var checkInTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuCheckIn);
            var openUrlTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl);
            var userNamePasswordTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuClipboardUserNameAndPassword);
            var userNameTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuClipboardUserName);
            var passwordTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuClipboardPassword);
            var domainTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuClipboardDomain);
            var typingMacroTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuRunTypingMacro);
            var addEntryTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuAddEntry);

            var dbPropertyTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuProperties);

            // The list is filled once here if a model is already set; the referenced-by tab's
            // lambda refills it later.
            if (ConnectionModel != null)
            {
                LoadLinkedConnection(ConnectionModel.Connection);
            }

            // Tab indexes follow registration order: overview is 0, referenced-by is 1, handbook
            // is 2, and logs is 3 when present. Those are the values SaveOptions stores.
            tabView.AddTabPage(
                overviewPanelView, UIResources.gbOverview, 
                Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null,
                () => LoadConnectionOverview (true));

            tabView.AddTabPage(
                linkedList.View, UIResources.gbReferencedBy, 
                Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null,
                () => {
                    // Skips the reload when no model is set, since LoadLinkedConnection reads the
                    // model's connection.
                    if ( ConnectionModel != null )
                        LoadLinkedConnection( ConnectionModel.Connection );
                });

            tabView.AddTabPage(
                handbook_view_controller.View, UIResources.gbHandbook, 
                Resources.HandbookTemplate, NSColor.Clear, () => ShouldShowHandbook(),
                () => RefreshHandbook());

            // The logs tab exists only in the enterprise edition, so TabCount is 4 there and 3
            // otherwise.
            if (RegistrationManager.IsEnterpriseEdition)
            {
                tabView.AddTabPage(
                    logListViewController.View, UIResources.gbLogs,
                    Resources.LogsTemplate, NSColor.Clear, null,
                    () => RefreshLogs());
            }

            // Runs after every page exists and before LoadOptions, which clamps the saved index
            // against TabCount.
            tabView.RefreshButtons();

            LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // Places the first divider 175 points past its minimum; with a minimum of 0 it lands
            // at 175.
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 175, 0);

            //Load last selected tab
            var selectedTab = OptionExtension.DashboardCredentialSelectedTab;
            // Example: a saved 3 (logs) restored outside the enterprise edition, where only 3 tabs
            // exist, fails this check and selects tab 0.
            if (selectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
        }

        public override void SaveOptions()
        {
            OptionExtension.DashboardCredentialSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// The two null checks come first so every later call can use ConnectionModel.Connection.
        /// Any failing check hides the handbook: unsupported handbook, no read right, an offline
        /// data source or a private connection.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (ConnectionModel == null)
                return false;
            if (ConnectionModel.Connection == null)
                return false;

            if (!HandbookManager.IsSupported())
                return false;
            if (!SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.Read))
                return false;

            if (DataSourceManager.DataSource.IsOffline)
                return false;
            if (PrivateConnectionManager.IsPrivateConnection(ConnectionModel.Connection))
                return false;

            return true;
        }

        #endregion Controller

        #region Events

        public override void ViewWillAppear()
        {
            // The as cast leaves Item null when the menu item is not a ToolStripMenuItem. The
            // button takes whatever item the menu manager holds at each appearance.
            alt_button.Item = MainMenuManager.EditMenuManager.MnuClipboardCustom1 as ToolStripMenuItem;

            tabView.RefreshButtons();
        }

        /// <summary>
        /// Whether the dashboard shows a credential entry (the model holds one).
        /// </summary>
        private bool IsCredentialSelected => ConnectionModel?.Connection != null;

        /// <summary>
        /// With no credential held nothing is reloaded; the base handler runs in either case.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (IsCredentialSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();

                // For Username credentials the Edit-menu states are recomputed first, and only
                // then is alt_button pointed at MnuClipboardCustom1, so it gets the item as it
                // stands after SetControlStates.
                if (ConnectionModel.Credentials.CredentialType == CredentialResolverConnectionType.Username)//fix missing items in shared credential context menu
                {
                    MainMenuManager.EditMenuManager.SetControlStates();
                    alt_button.Item = MainMenuManager.EditMenuManager.MnuClipboardCustom1 as ToolStripMenuItem;
                }
            }

            base.ConnectionDidChange();
        }

        #endregion Events

        #region Load data methods

        /// <summary>
        /// Copies each entry's LinkedConnection into an array in input order without reordering; an
        /// empty input gives an empty array.
        /// </summary>
        Connection[] SortLinkedConnections(LinkedConnectionInfo[] connections)
        {
            List<Connection> list = new List<Connection>();

            foreach (LinkedConnectionInfo info in connections)
            {
                list.Add(info.LinkedConnection);
            }

            return list.ToArray();
        }

        #endregion Load data methods

        #region Tab headers

        void RefreshHandbook()
        {
            handbook_view_controller.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        /// <summary>
        /// Passes the current connection, or null when there is no model or connection, to the log
        /// list.
        /// </summary>
        void RefreshLogs()
        {
            logListViewController.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        /// <summary>
        /// The field and the list receive the same array, so linkedConnectionsInDataSource matches
        /// what the list shows.
        /// </summary>
        private void LoadLinkedConnections(LinkedConnectionInfo[] info)
        {
            Connection[] sortedConnections = SortLinkedConnections(info);
            linkedConnectionsInDataSource = sortedConnections;

            linkedList.LoadConnections(sortedConnections);
        }

        private void LoadLinkedConnection(Connection connection)
        {
            // Asks the current data source engine for entries linked to this connection, then
            // converts and loads them through LoadLinkedConnections.
            LinkedConnectionInfo[] infos = EngineCurrencyManager.DataSourceEngine.FindLinkedConnections(connection);
            LoadLinkedConnections(infos);
        }

        #endregion Tab headers

        #region Dashboard tweaks

        class MyNSSplitViewDelegate : NSSplitViewDelegate
        {
            readonly DashboardCredentialViewController Host;

            public MyNSSplitViewDelegate(DashboardCredentialViewController host)
            {
                Host = host;
            }

            /// <summary>
            /// Returning false for the actions pane keeps its size fixed when the split view
            /// resizes, so the other panes take up the change.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != Host.svActionsPane;
            }
        }

        #endregion Dashboard tweaks
    }
}
