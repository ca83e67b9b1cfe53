/*
 * Drives the connection dashboard: a split view with an action button panel on one side and a
 * tabbed area on the other. AwakeFromNib embeds the action panel and fills it from the edit menu.
 * It registers each tab with a callback that loads that tab's content, and the handbook tab also
 * gets the ShouldShowHandbook condition. It then restores the saved layout through LoadOptions.
 * ConnectionDidChange reloads the selected tab. SaveOptions writes the splitter position and tab
 * index back to the same option fields that LoadOptions reads.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Spices;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Print;
using Daldevel.RemoteDesktopManager.Managers.MacroManager;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;

// ReSharper disable InconsistentNaming

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardConnectionViewController")]
    public class DashboardConnectionViewController : BaseDashboardViewController
    {
        /// <summary>
        /// Child controllers are created with this object, so their views exist before AwakeFromNib
        /// embeds them. The log list starts with an empty Connection, and LoadLogs later hands it
        /// the selected one.
        /// </summary>
        readonly ActionPanelViewController actionPanel = new ActionPanelViewController();
        readonly ConnectionHandbookViewController connectionHandbook = new ConnectionHandbookViewController();
        readonly ConnectionMetaInformationViewController connectionMetaInformation = new ConnectionMetaInformationViewController(false);
        readonly ConnectionLogListViewController connectionLogList = new ConnectionLogListViewController(new Connection());
        readonly ActionPanelViewController remoteToolsPanel = new ActionPanelViewController();
        readonly ActionPanelViewController sessionToolsPanel = new ActionPanelViewController();

        public DashboardConnectionViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public DashboardConnectionViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public DashboardConnectionViewController()
            : base("DashboardConnectionViewController")
        {
            Initialize();
        }

        /// <summary>
        /// Casts the nib's root view, so that view must be a DashboardConnectionView or every
        /// access throws.
        /// </summary>
        public new DashboardConnectionView View
        {
            get { return (DashboardConnectionView)base.View; }
        }

        [Outlet]
        NSBox boxActions { get; set; }

        [Outlet]
        NSView cvActionPanelContainer { get; set; }

        [Outlet]
        NSBox rightBox { get; set; }

        [Outlet]
        NSView svActionsPane { get; set; }

        [Outlet]
        NSSplitView svDashboardConnection { get; set; }

        [Outlet]
        DashboardTabView tabView { get; set; }

        public override void AwakeFromNib()
        {
            // Keeps the actions pane at a fixed size when the split view resizes (see
            // ShouldAdjustSize).
            svDashboardConnection.Delegate = new SplitViewDelegate(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;
            UIManager.InitializeGroupBoxForDashboard(boxActions);
            cvActionPanelContainer.AddSubview(actionPanel.View);
            actionPanel.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            // Tab indices follow this order: overview 0, handbook 1, session tools 2, remote tools
            // 3, information 4, and logs 5 only in the enterprise edition. The saved
            // DashboardConnectionSelectedTab depends on this order.
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null,
                () => LoadConnectionOverview(true));
            tabView.AddTabPage(connectionHandbook.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => ShouldShowHandbook(),
                () => LoadHandbook());
            tabView.AddTabPage(sessionToolsPanel.View, UIResources.gbMacroScriptTool, Resources.ScriptTemplate, NSColor.Clear, null, () => LoadSessionTools());
            tabView.AddTabPage(remoteToolsPanel.View, UIResources.gbRemoteTools, Resources.ToolsTemplate, NSColor.Clear, null, () => LoadRemoteTools());
            tabView.AddTabPage(connectionMetaInformation.View, UIResources.gbInformation, Resources.InformationTemplate, ColorConstants.DashboardBoxBorder);
            if (RegistrationManager.IsEnterpriseEdition)
            {
                tabView.AddTabPage(connectionLogList.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, null, () => LoadLogs());
            }
            tabView.RefreshButtons();

            // Binds the meta information controller's "Connection" to this controller's Connection
            // key, so it follows the selection without explicit loading.
            connectionMetaInformation.Bind(new NSString("Connection"), this, "Connection", ObjectHelper.NSDictionaryEmpty);

            // Without the edit menu manager there are no menu items for the panel to show. The
            // method returns here, before LoadOptions and base.AwakeFromNib run.
            if (UIManager.MainMenuManager == null || UIManager.MainMenuManager.EditMenuManager == null) { return; }
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuClose);
            var btnOpenConnection = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenConnection);
            var btnOpenExternalConnection = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenExternalConnection);
            var btnOpenEmbeddedConnection = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenEmbeddedConnection);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuSelectAndOpen);
            var btnSwitchConnectionRepository = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuSwitchConnectionRepository);
            var btnCheckOut = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut);
            var btnCheckIn = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn);
            var btnFocus = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuFocus);
            // These lambdas read AllowSpecialOpenInDashboard each time they are invoked, not once
            // here, so a later change to the option is seen.
            var btnOpenFullScreenConnection = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenFullScreenConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenConsoleConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenNoConsoleConnection, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btnOpenFromCredentialEntry = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenFromCredentialEntry, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenNoCredentialLogon, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btnopenPromptAlternateHost = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenPromptAlternateHost, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenFromTemplate, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            var btnopenShareFolders = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenShareFolders, () => OptionManager.Options.AllowSpecialOpenInDashboard);
            actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenNoVPN);
            var btnVPNOpen = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuVPNOpen);
            var btnVPNClose = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuVPNClose);
            var btnAdd = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
            var mnuEditConnection = actionPanel.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection);


            LoadOptions();

            base.AwakeFromNib();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void LoadOptions()
        {
            // -1 marks "no saved position".
            if (OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition != -1)
            {
                svDashboardConnection.SetPositionOfDivider((nfloat)OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition, 0);
            }
            else
            {
                // With no saved position the divider goes 400 points past its minimum; for
                // example, a minimum of 0 places it at 400.
                svDashboardConnection.SetPositionOfDivider(svDashboardConnection.MinPositionOfDivider(0) + 400, 0);
            }

            var selectedTab = OptionManager.OptionExtension.DashboardConnectionSelectedTab;

            // Clamps an out-of-range saved index. A saved 5 (the logs tab) on a non-enterprise
            // edition with 5 tabs falls back to 0.
            if ((OptionManager.OptionExtension.DashboardConnectionSelectedTab >= tabView.TabCount || selectedTab < 0))
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
        }

        public void LoadRemoteTools()
        {
            // Clears and rebuilds on every load, so the panel mirrors the current menus. Items
            // from the console management, web management and remote tools menus are added in that
            // order as one flat list, without separators.
            remoteToolsPanel.Clear();
            var items = UIManager.MainMenuManager.EditMenuManager.MnuViewConsoleManagement.DropDownItems.ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] is IToolStripSeparator) { continue; }
                remoteToolsPanel.Add(items[i]);
            }

            var items2 = UIManager.MainMenuManager.EditMenuManager.MnuWebManagement.DropDownItems.ToArray();
            for (int i = 0; i < items2.Length; i++)
            {
                bool hasMoreMenu = (i < items2.Length - 1) && !(items2[i + 1] is IToolStripSeparator);
                if (items2[i] is IToolStripSeparator) { continue; }
                var btn = remoteToolsPanel.Add(items2[i]);
            }

            var items3 = UIManager.MainMenuManager.EditMenuManager.MnuViewRemoteTools.DropDownItems.ToArray();
            for (int i = 0; i < items3.Length; i++)
            {
                bool hasMoreMenu = (i < items3.Length - 1) && !(items3[i + 1] is IToolStripSeparator);
                if (items3[i] is IToolStripSeparator) { continue; }
                var btn = remoteToolsPanel.Add(items3[i]);
            }
        }

        public void LoadSessionTools()
        {
            // When RefreshSessionTools reports false, the panel keeps its previous buttons and is
            // not cleared.
            if (!UIManager.MainMenuManager.EditMenuManager.RefreshSessionTools()) { return; }
            sessionToolsPanel.Clear();
            var items = UIManager.MainMenuManager.EditMenuManager.MnuToolsGroup.DropDownItems.ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                bool hasMoreMenu = (i < items.Length - 1) && !(items[i + 1] is IToolStripSeparator);
                if (items[i] is IToolStripSeparator) { continue; }

                var btn = sessionToolsPanel.Add(items[i]);
            }

        }

        public override void SaveOptions()
        {
            // Stores the actions pane width, which LoadOptions later passes as the position of
            // divider 0.
            OptionManager.OptionExtension.DashboardConnectionViewVerticalSplitterPosition = (float)svActionsPane.Frame.Width;
            OptionManager.OptionExtension.DashboardConnectionSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// True only when a connection is selected, handbook support is available, the user holds
        /// the View right on that connection, and the data source is online. Any failed check
        /// returns false.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (ConnectionModel == null)
            {
                return false;
            }
            if (ConnectionModel.Connection == null)
            {
                return false;
            }

            if (HandbookManager.IsSupported)
            {
                if (SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.View))
                {
                    return !DataSourceManager.DataSource.IsOffline;
                }
            }

            return false;
        }

        public override void ViewWillAppear()
        {
            // Re-evaluates tab button state each time the view appears, since conditions such as
            // ShouldShowHandbook may have changed while it was hidden.
            tabView.RefreshButtons();
        }

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();

            // Skips reloading when the selection is cleared, so tabs keep their last content
            // rather than loading nothing.
            if (IsConnectionSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }
        }

        private void LoadHandbook()
        {
            // Passes null when no connection model is set; the null case is left to the handbook
            // controller.
            connectionHandbook.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        private void LoadLogs()
        {
            connectionLogList.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        /// <summary>
        /// Disposes each outlet and nulls it, so later code sees null rather than a disposed native
        /// object.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (boxActions != null)
            {
                boxActions.Dispose();
                boxActions = null;
            }

            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (rightBox != null)
            {
                rightBox.Dispose();
                rightBox = null;
            }

            if (svActionsPane != null)
            {
                svActionsPane.Dispose();
                svActionsPane = null;
            }

            if (svDashboardConnection != null)
            {
                svDashboardConnection.Dispose();
                svDashboardConnection = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }

        private class SplitViewDelegate : NSSplitViewDelegate
        {
            private readonly DashboardConnectionViewController controller;

            public SplitViewDelegate(DashboardConnectionViewController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Returning false for the actions pane means the split view puts all resize changes on
            /// the other pane. The actions pane's width, as saved by SaveOptions, therefore stays
            /// put when the window resizes.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != controller.svActionsPane;
            }
        }
    }
}
