/*
 * Builds the VPN dashboard: an action panel of edit-menu commands beside a tab view whose pages
 * list the connections linked to the selected VPN, its overview, its handbook and, in the
 * enterprise edition, its logs. AwakeFromNib wires the outlets, child controllers and tabs, then
 * LoadOptions restores the divider and the saved tab, which SaveOptions writes back. When the base
 * class reports a new connection, the selected page reloads only if a VPN is selected, and each
 * page's loader reads ConnectionModel at that moment. A nested split-view delegate keeps the
 * actions pane from resizing with the window.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardVPNViewController")]
    public class DashboardVPNViewController : BaseDashboardViewController
    {
        /// <summary>
        /// Child controllers are created once with this controller and embedded as views during
        /// AwakeFromNib. The list uses the VPN dashboard's stored list-view settings, and the log
        /// list starts with an empty Connection until its tab loads.
        /// </summary>
        readonly ActionPanelViewController uxActionPanelController = new ActionPanelViewController();
        readonly ConnectionListViewController uxConnectionListViewController = new ConnectionListViewController(OptionExtension.DashboardVPNListViewInfo);
        readonly ConnectionHandbookViewController uxHandbookController = new ConnectionHandbookViewController();
        readonly ConnectionLogListViewController uxConnectionListLogsViewController = new ConnectionLogListViewController(new Connection());

    #region Constructors

        // Called when created from unmanaged code

        public DashboardVPNViewController(IntPtr handle) : base(handle)
        {
    
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardVPNViewController(NSCoder coder) : base(coder)
        {
        }
        
        #endregion

        // Call to load from the XIB/NIB file
        public DashboardVPNViewController() : base("DashboardVPNViewController")
        {
        }

        [Outlet]
        NSBox boxActions { get; set; }

        [Outlet]
        NSView cvActionPanelContainer { get; set; }

        [Outlet]
        NSBox rightBox { get; set; }

        [Outlet]
        NSSplitView splitview { get; set; }

        [Outlet]
        NSView svActionsPane { get; set; }

        [Outlet]
        DashboardTabView tabView { get; set; }

        void ReleaseDesignerOutlets()
        {
            boxActions?.Dispose();
            boxActions = null;

            cvActionPanelContainer?.Dispose();
            cvActionPanelContainer = null;

            rightBox?.Dispose();
            rightBox = null;

            splitview?.Dispose();
            splitview = null;

            svActionsPane?.Dispose();
            svActionsPane = null;

            tabView?.Dispose();
            tabView = null;
        }

        public new DashboardVPNView View => (DashboardVPNView)base.View;

        public override void AwakeFromNib()
        {
            splitview.Delegate = new DashboardVPNSplitDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            cvActionPanelContainer.AddSubview(uxActionPanelController.View);
            uxActionPanelController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            UIManager.InitializeGroupBoxForDashboard(boxActions, null, false);

            cvActionPanelContainer.AddSubview(uxActionPanelController.View);
            uxActionPanelController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            // Each Add call places one edit-menu command in the action panel, in this order from
            // open through edit.
            var btnOpen = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenConnection, null);
            var btnClose = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClose, null);
            var btnCheckOut = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut, null);
            var btnCheckIn = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn, null);
            var btnAdd = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, null);
            var btnDuplicate = uxActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection, null);

            // List options are set before the first load, so the referenced-by list is built with
            // parent names, groups and credentials allowed.
            uxConnectionListViewController.ShowSubConnectionParentName = true;
            uxConnectionListViewController.AllowGroups = true;
            uxConnectionListViewController.AllowCredentials = true;

            uxConnectionListViewController.BorderType = NSBorderType.BezelBorder;            
            LoadReferencedDataInfo();

            // Pages are added in a fixed order, and the stored tab index refers to that order.
            // Only the handbook page passes a condition, ShouldShowHandbook, as the fifth
            // argument; the last argument is each page's loader, which re-reads ConnectionModel
            // when it runs.
            tabView.AddTabPage(uxConnectionListViewController.View, UIResources.gbReferencedBy, Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, () => LoadReferencedDataInfo());
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => LoadConnectionOverview(true));
            tabView.AddTabPage(uxHandbookController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => ShouldShowHandbook(), () => uxHandbookController.LoadConnectionInControls(ConnectionModel?.Connection));

            // The logs page exists only in the enterprise edition, so there are four pages there
            // and three otherwise.
            if (RegistrationManager.IsEnterpriseEdition)
            {
                tabView.AddTabPage(uxConnectionListLogsViewController.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, null, () => uxConnectionListLogsViewController.LoadConnectionInControls(ConnectionModel?.Connection));
            }

            tabView.RefreshButtons();

            // LoadOptions needs every page added first, since it checks the saved index against
            // TabCount.
            LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // 275 -> Default Panel Width
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 275, 0);
            
            // The saved tab falls back to the first page when it is negative or beyond the pages
            // built. For example, index 3 saved under the enterprise edition resets to 0 in an
            // edition with three pages.
            var index = OptionExtension.DashboardVPNSelectedTab;

            if (OptionExtension.DashboardVPNSelectedTab >= tabView.TabCount || index < 0)
            {
                index = 0;
            }

            tabView.SelectedTab = (int)index;
        }

        public override void SaveOptions()
        {
            OptionExtension.DashboardVPNSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// Returns true only when a connection is loaded, handbooks are supported, the user has the
        /// Administrate right on that connection and the data source is online. Every other case
        /// returns false, including a null model or connection.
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
                if (SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.Administrate))
                {
                    return !DataSourceManager.DataSource.IsOffline;
                }
            }

            return false;
        }

        public override void ViewWillAppear()
        {
            tabView.RefreshButtons();
        }

        protected override void ConnectionDidChange()
        {
            // Pages reload only while a VPN is selected; the base handler runs in either case.
            if (IsVPNSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        void LoadReferencedDataInfo()
        {
            // With no connection model, the list keeps whatever it showed before.
            if (ConnectionModel != null)
            {
                uxConnectionListViewController.LoadConnections(EngineCurrencyManager.DataSourceEngine.FindVPNLinkedConnections(ConnectionModel.Connection));
            }
        }

        class DashboardVPNSplitDelegate : NSSplitViewDelegate
        {
            DashboardVPNViewController copy;

            public DashboardVPNSplitDelegate(DashboardVPNViewController cpy)
            {
                copy = cpy;
            }

            /// <summary>
            /// Returning false for the actions pane keeps its size fixed when the split view
            /// resizes, so the other pane absorbs the change.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                if (view == copy.svActionsPane)
                {
                    return false;
                }
                
                return true;
            }
        }
    }
}
