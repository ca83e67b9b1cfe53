/*
 * Builds the connection dashboard: a split view with an action panel of edit-menu commands on one
 * side and a tab view on the other. AwakeFromNib sets the split view delegate and registers the
 * tabs. It then binds the information view to "connectionModel" and fills the action panel from
 * the main menu's edit menu manager. Last, it restores the splitter position and selected tab
 * through LoadOptions, and SaveOptions writes both back. The tool tabs rebuild their panels from
 * menu drop-down items, without separators, each time they are selected. When the model changes to
 * a selected connection, the current tab is reloaded and the tab buttons refreshed.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Services;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardConnectionViewController : BaseDashboardViewController
    {
        /// <summary>
        /// Embedded in cvActionPanelContainer during AwakeFromNib and filled with edit-menu
        /// commands there.
        /// </summary>
        readonly ActionPanelViewController _actionPanel = new ActionPanelViewController();
        readonly ConnectionHandbookViewController _connectionHandbookViewController = new ConnectionHandbookViewController();
        readonly ConnectionMetaInformationViewController _connectionMetaInformationViewController = new ConnectionMetaInformationViewController(false);
        /// <summary>
        /// Starts with a new, empty Connection object; the selected connection is passed in only
        /// when the Logs tab is selected.
        /// </summary>
        readonly ConnectionLogListViewController _connectionLogListViewController = new ConnectionLogListViewController(new Daldevel.RemoteDesktopManager.Business.Connection());

        /// <summary>
        /// These back the session tools and remote tools tabs and are cleared and refilled each
        /// time their tab is selected.
        /// </summary>
        readonly ActionPanelViewController _sessionToolsPanel = new ActionPanelViewController();
        readonly ActionPanelViewController _remoteToolsPanel = new ActionPanelViewController();

        #region Constructors

        public DashboardConnectionViewController(IntPtr handle) : base(handle)
        {
            // Every construction path runs Initialize, whether the controller comes from a handle,
            // from a XIB coder or from the named nib.
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardConnectionViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public DashboardConnectionViewController() : base("DashboardConnectionView")
        {
            Initialize();
        }

        #endregion

        /// <summary>
        /// Hides the base View with a typed cast, so it throws if the loaded view is not a
        /// DashboardConnectionView.
        /// </summary>
        public new DashboardConnectionView View
        {
            get { return (DashboardConnectionView)base.View; }
        }

        public override void AwakeFromNib()
        {
            // The delegate keeps the actions pane from being resized when the split view itself
            // changes size.
            svDashboardConnection.Delegate = new RemoteDesktopManager.DashboardConnectionViewController.DashboardConnectionViewControllerSplitViewDelegate(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            boxActions.UseLabelColorForTitle();

            cvActionPanelContainer.AddSubview(_actionPanel.View);
            _actionPanel.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            // Each tab loads its content when it is selected, so tabs the user never opens cost
            // nothing at startup.
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, onSelected: delegate { LoadConnectionOverview(true); });
            // The handbook tab's visibility comes from ShouldShowHandbook; when no model is set,
            // the handbook controller is handed null.
            tabView.AddTabPage(_connectionHandbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, visible: () => ShouldShowHandbook(), onSelected: delegate { _connectionHandbookViewController.LoadConnectionInControls(ConnectionModel?.Connection); });
            tabView.AddTabPage(_sessionToolsPanel.View, UIResources.gbMacroScriptTool, Resources.ScriptTemplate, NSColor.Clear, onSelected: delegate { LoadSessionTools();});
            tabView.AddTabPage(_remoteToolsPanel.View, UIResources.gbRemoteTools, Resources.ToolsTemplate, NSColor.Clear, onSelected: delegate { LoadRemoteTools();});
            // The information tab has no selection handler, because its content follows the
            // binding set up below.
            tabView.AddTabPage(_connectionMetaInformationViewController.View, UIResources.gbInformation, Resources.InformationTemplate, ColorConstants.DashboardBoxBorder);
            // The Logs tab exists only in the enterprise edition, so TabCount differs between
            // editions; LoadOptions clamps a saved index that no longer fits.
            if (RegistrationManager.IsEnterpriseEdition)
                tabView.AddTabPage(_connectionLogListViewController.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, onSelected: delegate { _connectionLogListViewController.LoadConnectionInControls(ConnectionModel?.Connection); });
            // Runs only after every tab is registered, so the buttons reflect the full tab list.
            tabView.RefreshButtons();

            // Binds the information view to this controller's "connectionModel" key so it follows the
            // selection without explicit reloads.
            _connectionMetaInformationViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            // Without an edit menu manager this returns early, so the action panel stays empty and
            // LoadOptions and base.AwakeFromNib are not reached.
            if (MainMenuManager == null || MainMenuManager.EditMenuManager == null)
                return;

            _actionPanel.Add(MainMenuManager.EditMenuManager.MnuClose, null);
            var btOpenConnection = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenConnection, null);
            _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenExternalConnection, null);
            var btOpenEmbeddedConnection = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenEmbeddedConnection, null);
            _actionPanel.Add(MainMenuManager.EditMenuManager.MnuSelectAndOpen, null);
            var btSwitchConnectionRepository = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuSwitchConnectionRepository, null);
            var btCheckOut = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuCheckOut, null);
            var btCheckIn = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuCheckIn, null);
            var btFocus = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuFocus, null);
            // The second argument is a condition; these special open commands depend on the
            // AllowSpecialOpenInDashboard option, while entries passing null give no condition.
            var btOpenFullScreenConnection = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenFullScreenConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenConsoleConnection = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenConsoleConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenNoConsoleConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenFromCredentialEntry = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenFromCredentialEntry, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenNoCredentialLogon, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenPromptAlternateHost = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenPromptAlternateHost, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenFromTemplate = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenFromTemplate, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenSharedFolders = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenShareFolders, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btOpenProxyNo = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenNoVPN, null);

            var btnVpnOpen = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuVPNOpen, null);
            var btnVpnClose = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuVPNClose, null);

            var btnAddEntry = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddEntry, null);
            var btnEdit = _actionPanel.Add(MainMenuManager.EditMenuManager.MnuEditConnection, null);

            // Runs after all tabs are added, so the saved tab index is checked against the final
            // TabCount.
            this.LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // -1 marks that no splitter position has been saved yet.
            if (OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition != -1)
            {
                svDashboardConnection.SetPositionOfDivider(OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition, 0);
            }
            else
            {
                // The default places the divider 400 points past the minimum position allowed for
                // divider 0.
                svDashboardConnection.SetPositionOfDivider(svDashboardConnection.MinPositionOfDivider(0) + 400, 0);
            }

            var selectedTab = OptionManager.OptionExtension.DashboardConnectionSelectedTab;
            // Out-of-range saved values fall back to the first tab; for example, a saved index of
            // 5 with only 5 tabs (no Logs tab) becomes 0.
            if (OptionManager.OptionExtension.DashboardConnectionSelectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }
            tabView.SelectedTab = selectedTab;
        }

        #region Section Tools

        public void LoadRemoteTools()
        {
            // Clearing first keeps repeated selections of the tab from adding duplicate entries.
            _remoteToolsPanel.Clear();

            // Items are gathered from three menus in turn (console management, web management,
            // then remote tools), and separators are dropped from each.
            var query1 = MainMenuManager.EditMenuManager.MnuViewConsoleManagement.DropDownItems.ToArray();
            for (var index = 0; index < query1.Length; index++)
            {
                if (!(query1[index] is IToolStripSeparator))
                {
                    _remoteToolsPanel.Add(query1[index], null);
                }
            }

            var mnuWebManagement = MainMenuManager.EditMenuManager.MnuWebManagement.DropDownItems.ToArray();
            for (var index = 0; index < mnuWebManagement.Length; index++)
            {
                var insertSeparator = index < mnuWebManagement.Length - 1 ? !(mnuWebManagement[index + 1] is IToolStripSeparator) : false;

                if (!(mnuWebManagement[index] is IToolStripSeparator))
                {
                    _remoteToolsPanel.Add(mnuWebManagement[index], null);
                }

            }

            var query2 = MainMenuManager.EditMenuManager.MnuViewRemoteTools.DropDownItems.ToArray();
            for (var index = 0; index < query2.Length; index++)
            {
                var insertSeparator = index < query2.Length - 1 ? !(query2[index + 1] is IToolStripSeparator) : false;

                if (!(query2[index] is IToolStripSeparator))
                {
                    _remoteToolsPanel.Add(query2[index], null);
                }

            }
        }

        public void LoadSessionTools()
        {
            // When RefreshSessionTools returns false, the panel keeps the contents it already had.
            if (!MainMenuManager.EditMenuManager.RefreshSessionTools())
                return;

            _sessionToolsPanel.Clear();

            var toolItems = MainMenuManager.EditMenuManager.MnuToolsGroup.DropDownItems.ToArray();
            for (var index = 0; index < toolItems.Length; index++)
            {
                var insertSeparator = index < toolItems.Length - 1 ? !(toolItems[index + 1] is IToolStripSeparator) : false;

                if (!(toolItems[index] is IToolStripSeparator))
                {
                    _sessionToolsPanel.Add(toolItems[index], null);
                }
            }

        }
        #endregion

        #region Options

        public override void SaveOptions()
        {
            // The actions pane width is saved as the divider position that LoadOptions later
            // passes to SetPositionOfDivider.
            OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition = (float)svActionsPane.Frame.Width;
            OptionManager.OptionExtension.DashboardConnectionSelectedTab = tabView.SelectedTab;
        }
        #endregion

        #region Tab visibility

        /// <summary>
        /// Returns true only when a connection is present, handbooks are supported, the user's role
        /// grants the Handbook right, the data source is online, and the entry is not private.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (ConnectionModel == null)
                return false;
            if (ConnectionModel.Connection == null)
                return false;

            if (HandbookManager.IsSupported()
                && SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.Handbook)
                && !DataSourceManager.DataSource.IsOffline
                && !PrivateConnectionManager.IsPrivateConnection(ConnectionModel.Connection))
            {
                return true;
            }

            return false;
        }

        #endregion

        public override void ViewWillAppear()
        {
            // Tab buttons are refreshed each time the view appears, because visibility conditions
            // such as the handbook check depend on the current state.
            tabView.RefreshButtons();
        }

        /// <summary>
        /// Whether the dashboard shows an entry (the model holds one).
        /// </summary>
        private bool IsConnectionSelected => ConnectionModel?.Connection != null;

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();

            // When the selection becomes empty, the tabs are neither reloaded nor refreshed and
            // keep what they last showed.
            if (IsConnectionSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }
        }

        class DashboardConnectionViewControllerSplitViewDelegate : NSSplitViewDelegate
        {
            readonly DashboardConnectionViewController _controller;

            public DashboardConnectionViewControllerSplitViewDelegate(DashboardConnectionViewController controller)
            {
                _controller = controller;
            }

            /// <summary>
            /// Returning false for the actions pane keeps its width fixed during split view
            /// resizes, so the other subviews take up the change in size.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return !ReferenceEquals(view, _controller.svActionsPane);
            }
        }
    }
}
