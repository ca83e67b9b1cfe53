/*
 * Shows the dashboard for a VPN entry: an action pane of main-menu commands on the left and a tab
 * view on the right. The tab pages list the connections linked to the VPN, an overview and the
 * handbook, plus a logs page in enterprise editions. Each page has a load callback that refills it
 * from ConnectionModel when the page is reloaded. ConnectionDidChange reloads the selected tab
 * while a connection is present. The selected tab index is saved in options and restored, clamped
 * to the pages that exist.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardVPNViewController")]
    public class DashboardVPNViewController : BaseDashboardViewController
    {
        public DashboardVPNViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardVPNViewController(NSCoder coder) : base(coder)
        {
        }

        public DashboardVPNViewController() : base("DASHBOARD_VPN_VIEW_NIB")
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

            if (splitview != null)
            {
                splitview.Dispose();
                splitview = null;
            }

            if (svActionsPane != null)
            {
                svActionsPane.Dispose();
                svActionsPane = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }

        /// <summary>
        /// Typed cast of the base view; the nib's root view must be a DashboardVPNView.
        /// </summary>
        public new DashboardVPNView View
        {
            get
            {
                return (DashboardVPNView)base.View;
            }
        }
        
        private readonly ActionPanelViewController actionPanel = new ActionPanelViewController();
        /// <summary>
        /// Lists the connections linked to the VPN, using the list layout stored in options.
        /// </summary>
        private readonly ConnectionListViewController linkedConnectionListViewController = new ConnectionListViewController(OptionManager.OptionExtension.DashboardVPNListViewInfo);
        private readonly ConnectionHandbookViewController handbookViewController = new ConnectionHandbookViewController();
        private readonly ConnectionLogListViewController connectionLogListViewController = new ConnectionLogListViewController(new Connection());

        public override void AwakeFromNib()
        {
            splitview.Delegate = new SplitViewDelegateImpl(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // Turns off autoresizing-mask translation so the tab view is placed only by its Auto
            // Layout constraints.
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            cvActionPanelContainer.AddSubview(this.actionPanel.View);
            this.actionPanel.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            boxActions.CreateTitledBox();
            this.cvActionPanelContainer.AddSubview(this.actionPanel.View);
            this.actionPanel.View.ResetConstraintsForEmbedding(this.cvActionPanelContainer);

            actionPanel.Add(MainMenuManager.EditMenuManager.MnuOpenConnection);
            var closeButton = actionPanel.Add(MainMenuManager.EditMenuManager.MnuClose);
            var checkOutButton = actionPanel.Add(MainMenuManager.EditMenuManager.MnuCheckOut);
            var checkInButton = actionPanel.Add(MainMenuManager.EditMenuManager.MnuCheckIn);
            var addEntryButton = actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
            actionPanel.Add(MainMenuManager.EditMenuManager.MnuEditConnection);

            // The linked list shows parent names of sub-connections and may contain groups and
            // credentials, since linked entries can be of those kinds.
            linkedConnectionListViewController.ShowSubConnectionParentName = true;
            linkedConnectionListViewController.AllowGroups = true;
            linkedConnectionListViewController.AllowCredentials = true;
            linkedConnectionListViewController.BorderType = NSBorderType.BezelBorder;

            LoadLinkedConnections();

            // Each AddTabPage call passes a load callback, so the page is refilled from the
            // current ConnectionModel when it is shown or reloaded.
            tabView.AddTabPage(this.linkedConnectionListViewController.View, UIResources.gbReferencedBy, Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, () =>
            {
                LoadLinkedConnections();
            });
            tabView.AddTabPage(this.overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () =>
            {
                LoadConnectionOverview(true);
            });
            // The handbook page also gets a bool callback, ShouldShowHandbook, which is evaluated
            // against the current connection.
            tabView.AddTabPage(this.handbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () =>
            {
                return ShouldShowHandbook();
            }, () =>
            {
                LoadHandbook();
            });
            // The logs page exists only in enterprise editions, so TabCount is 4 there and 3
            // otherwise.
            if (RegistrationManager.IsEnterpriseEdition)
            {
                tabView.AddTabPage(this.connectionLogListViewController.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, null, () =>
                {
                    LoadlogList();
                });
            }

            tabView.RefreshButtons();

            // Must run after every page is added, because the saved tab index is checked against
            // TabCount.
            this.LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // The divider is placed 275 points past its minimum on every load; for a minimum of 0
            // it sits at 275. The position is not restored from options.
            this.splitview.SetPositionOfDivider(this.splitview.MinPositionOfDivider(0) + (nfloat)275, 0);

            var selectedTab = OptionManager.OptionExtension.DashboardVPNSelectedTab;

            // Out-of-range values fall back to the first tab: a saved index of 3 with only 3 pages
            // (no logs page) becomes 0, and so does -1.
            if (OptionManager.OptionExtension.DashboardVPNSelectedTab >= this.tabView.TabCount || selectedTab < 0)
                selectedTab = 0;

            this.tabView.SelectedTab = selectedTab;
        }

        public override void SaveOptions()
        {
            OptionManager.OptionExtension.DashboardVPNSelectedTab = this.tabView.SelectedTab;
        }
        /// <summary>
        /// Requires a model with a connection, handbook support, read access to that connection and
        /// a data source that is not offline; a private connection is never shown a handbook.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (this.ConnectionModel == null)
                return false;
            if (this.ConnectionModel.Connection == null)
                return false;
            if (HandbookManager.IsSupported())
                if (SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.Read))
                    if (!DataSourceManager.DataSource.IsOffline)
                        return !PrivateConnectionManager.IsPrivateConnection(this.ConnectionModel.Connection);

            return false;
        }

        public override void ViewWillAppear()
        {
            this.tabView.RefreshButtons();
        }
        /// <summary>
        /// Whether the dashboard shows a VPN entry (the model holds one).
        /// </summary>
        private bool IsVPNSelected => ConnectionModel?.Connection != null;

        /// <summary>
        /// Only reloads while a VPN entry is loaded, then always lets the base class handle the
        /// change.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (IsVPNSelected)
            {
                this.tabView.ReloadSelectedTab();
                this.tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        void LoadHandbook()
        {
            // Passes null when there is no model, leaving the handbook controller to show an empty
            // state.
            handbookViewController.LoadConnectionInControls(this.ConnectionModel == null ? null : this.ConnectionModel.Connection);
        }

        void LoadlogList()
        {
            this.connectionLogListViewController.LoadConnectionInControls(this.ConnectionModel == null ? null : this.ConnectionModel.Connection);
        }

        /// <summary>
        /// Without a model the list is not reloaded and keeps what it showed before.
        /// </summary>
        void LoadLinkedConnections()
        {
            if(this.ConnectionModel != null)
            {
                this.linkedConnectionListViewController.LoadConnections(EngineCurrencyManager.DataSourceEngine.FindVPNLinkedConnections(this.ConnectionModel.Connection));
            }
        }


        #region Events

        class SplitViewDelegateImpl : NSSplitViewDelegate
        {
            readonly DashboardVPNViewController controller;
            public SplitViewDelegateImpl(DashboardVPNViewController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Keeps the action pane's width fixed during split view resizes, as in the root
            /// dashboard.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != this.controller.svActionsPane;
            }
        }

        #endregion
    }
}
