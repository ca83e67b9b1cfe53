/*
 * Runs the PAM vault dashboard: a split view with an action panel on one side and a tabbed area
 * (entries, overview, permissions, logs) on the other. AwakeFromNib builds the child controllers,
 * registers each tab with a visibility predicate and a loader callback, and fills the action panel
 * with edit-menu items. It then restores the splitter and tab selection from options and caches
 * the PAM account view model for the current connection. ConnectionDidChange refreshes that cached
 * account and re-evaluates the tab buttons, whose logs and permissions predicates read it.
 * SaveOptions writes back the values that LoadOptions reads.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerMacBinding;
using Daldevel.UIGrid;
using Daldevel.Cloud;
using Client.Utils;
using AvaloniaXamrDesktop;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardPamVaultViewController")]
    public class DashboardPamVaultViewController : BaseDashboardViewController
    {
        /// <summary>
        /// Assigned only by the engine-taking constructor; IsGroupVisible reads it to choose
        /// between the entries and overview tabs.
        /// </summary>
        private readonly IConnectionSourceMac connectionSource;
        private ActionPanelViewController actionPanelView;
        private ConnectionListViewController connectionListViewController;
        private PamConnectionLogListViewController connectionLogListView;
        /// <summary>
        /// PAM account view model for the current connection, read by ShouldShowLogs and
        /// ShouldShowPermissions; rebuilt in AwakeFromNib and in ConnectionDidChange.
        /// </summary>
        private IPamAccountViewModel loadedPamAccount;
        private PermissionsDashboardViewModel permissionsView = null;
        private readonly Dictionary<string, UIImageCell> permissionCells = new();

        public DashboardPamVaultViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardPamVaultViewController(NSCoder coder) : base(coder)
        {
        }

        public DashboardPamVaultViewController(ConnectionEngine engine, IConnectionSourceMac source) : base(engine, "DashboardPamVaultView")
        {
            connectionSource = source;
        }

        /// <summary>
        /// The entries tab uses this value and the overview tab uses its negation, so exactly one
        /// of those two is offered at a time.
        /// </summary>
        public bool IsGroupVisible
        {
            get
            {
                return connectionSource.IsGroupSelected;
            }
        }

        public new DashboardPamVaultView View
        {
            get { return (DashboardPamVaultView)base.View; }
        }

        public override void AwakeFromNib()
        {
            // The delegate stops the action pane from being resized along with the split view.
            svDashboardConnection.Delegate = new DashboardConnectionSplitViewDelegate(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            actionPanelView = new ActionPanelViewController(Engine);
            connectionLogListView = new PamConnectionLogListViewController(Engine);
            // The list uses the dashboard group grid layout stored in options.
            connectionListViewController = new ConnectionListViewController(Engine, OptionManager.OptionExtension.DashboardGroupGridViewInfo, ConnectionSourceContext.None, null);
            permissionsView = new PermissionsDashboardViewModel(Engine, false);

            // Embed action panel into its container
            cvActionPanelContainer.AddSubview(actionPanelView.View);
            Extensions.ResetConstraintsForEmbedding(actionPanelView.View, cvActionPanelContainer);
            // The last two arguments are a visibility predicate and a loader; the predicates are
            // lambdas or methods, so they are re-evaluated on each refresh rather than fixed here.
            tabView.AddTabPage(connectionListViewController.View, UIResources.lblEntries, Resources.NavAllTemplate, ColorConstants.Border, () => IsGroupVisible, LoadGroups);
            tabView.AddTabPage(entryDashboardOverviewContainerView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.Border, () => !IsGroupVisible, LoadConnectionOverview);
            tabView.AddTabPage(new AvaloniaView<PermissionsDashboardViewModel>(permissionsView, Engine), UIResources.lblPermissions, Resources.SecurityTemplate, ColorConstants.Border, ShouldShowPermissions, LoadPermissions);
            tabView.AddTabPage(connectionLogListView.View, UIResources.lblLogs, Resources.LogsTemplate, ColorConstants.Border, ShouldShowLogs, LoadLogs);
            // Runs after all four tabs are registered so every predicate is evaluated once.
            tabView.RefreshButtons();
           
            // Items are added in this order, each with a null second argument.
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuPamHeartBeat, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuPendingCheckout, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuCancelRequest, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuConnect, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuPamResetPassword, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuDocumentView, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuViewPassword, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuViewOTP, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardPassword, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardOTP, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn, null);
            actionPanelView.Add(UIManager.MainMenuManager.EditMenuManager.MnuGrantCheckOut, null);
           
            // Must run after the tabs are added, because the saved tab index is checked against
            // TabCount; called earlier it would always fall back to tab 0.
            LoadOptions();
            // A null ConnectionModel passes null through the conditional access; this runs before
            // base.AwakeFromNib.
            loadedPamAccount = Engine.DataSource.Pam.ToPamAccountViewModel(ConnectionModel?.Connection);
            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // A value of -1 means no position has been saved.
            if (OptionManager.OptionExtension.DashboardPamVaultViewVerticalSplitterPosition != -1)
            {
                svDashboardConnection.SetPositionOfDivider(OptionManager.OptionExtension.DashboardPamVaultViewVerticalSplitterPosition, 0);
            }
            else
            {
                // Default divider sits 400 points past its minimum, e.g. a minimum of 0 gives 400.
                svDashboardConnection.SetPositionOfDivider(svDashboardConnection.MinPositionOfDivider(0) + 400, 0);
            }

            int selected = OptionManager.OptionExtension.DashboardPamSelectedTab;
            // Out-of-range saved indices fall back to the first tab, e.g. a saved 5 with four tabs
            // gives 0.
            if (selected >= tabView.TabCount || selected < 0)
            {
                selected = 0;
            }

            tabView.SelectedTab = selected;
        }

        public override void SaveOptions()
        {
            // Skips saving when options are absent or the outlets have been nulled by
            // ReleaseDesignerOutlets.
            if (OptionManager.OptionExtension != null && svActionsPane != null && tabView != null)
            {
                OptionManager.OptionExtension.DashboardPamSelectedTab = tabView.SelectedTab;
                // The action pane width is stored as the splitter position that LoadOptions later
                // passes to SetPositionOfDivider.
                OptionManager.OptionExtension.DashboardPamVaultViewVerticalSplitterPosition = (float)svActionsPane.Frame.Width;
            }
        }

        public override void ViewWillAppear()
        {
            var currentEngine = EngineCurrencyManager.CurrentUIEngine;
            // Hands the current UI engine down to the child view controllers each time the view is
            // about to appear.
            PropagateEngineToViewControllers(currentEngine);
        }

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();
            // When the vault is not selected, the cached account and tab buttons keep their
            // previous state.
            if (IsPamVaultSelected)
            {
                loadedPamAccount = Engine.DataSource.Pam.ToPamAccountViewModel(ConnectionModel?.Connection);
                // Re-runs the tab predicates against the newly loaded account.
                tabView.RefreshButtons();
                UIManager.MainMenuManager.EditMenuManager.SetControlStates();
            }
        }

        protected bool ShouldShowLogs()
        {
            // Logs show only when the account grants log reading, the connection is not a remote
            // session and policy does not hide log panels; a null account or permissions object
            // yields false.
            return (loadedPamAccount?.Permissions?.CanReadLog ?? false) && ConnectionModel.Connection?.PAM.PamType != PamConnectionType.RemoteSession && !PolicyManager.Policy.DashboardHideAllLogsPanels;
        }

        void LoadGroups()
        {
            if (ConnectionModel != null)
            {
                List<Connection> fConnections = new List<Connection>();
                // Keeps vault connections in the current group, excluding the password-default,
                // remote-session and checkout-password-default PAM types.
                foreach (Connection con in Managers.PamVaultManager.Connections.Where(x => x.PAM.PamType != PamConnectionType.PasswordDefault && x.PAM.PamType != PamConnectionType.RemoteSession && x.PAM.PamType != PamConnectionType.checkoutPasswordDefault && x.Group == ConnectionModel.Group))
                {
                    fConnections.Add(con);
                }

                // Connection and group are set on the list before its rows are loaded.
                connectionListViewController.Connection = ConnectionModel.Connection;
                connectionListViewController.LoadedGroup = ConnectionModel.Group;
                connectionListViewController.LoadConnections(fConnections.ToArray());
                connectionListViewController.ReloadColumnName();
            }
        }

        private void LoadLogs()
        {
            connectionLogListView.RefreshData(ConnectionModel?.Connection);
        }

        private void LoadPermissions()
        {
            // Passes null as the connection when there is no connection model.
            permissionsView.LoadConnectionInControls(Engine, ConnectionModel == null ? null : ConnectionModel.Connection);
        }

        private bool ShouldShowPermissions()
        {
            // Permissions show only when the account has a permissions object and neither the user
            // option nor the policy hides the panel.
            return loadedPamAccount?.Permissions != null && false == OptionManager.Options.HideConnectionPermissionsPanel && !PolicyManager.Policy.DashboardHideAllPermissionsPanels;
        }

        [Outlet]
        private NSView cvActionPanelContainer { get; set; }

        [Outlet]
        private NSView svActionsPane { get; set; }

        [Outlet]
        private BaseSplitView svDashboardConnection { get; set; }

        [Outlet]
        private DashboardTabView tabView { get; set; }

        /// <summary>
        /// Disposes each designer outlet and clears the reference so a later call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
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

        class DashboardConnectionSplitViewDelegate : NSSplitViewDelegate
        {
            readonly DashboardPamVaultViewController host = null;

            public DashboardConnectionSplitViewDelegate(DashboardPamVaultViewController host)
            {
                this.host = host;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                // Returning false for the action pane keeps its width fixed while the other pane
                // absorbs window resizing.
                return view == host.svActionsPane ? false : true;
            }
        }
    }
}
