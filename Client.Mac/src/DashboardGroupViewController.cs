/*
 * Builds the dashboard shown for a group: a split view with an action panel of Edit menu command
 * buttons on one side and a tab view on the other, holding the entry list, the overview panel and
 * the handbook. AwakeFromNib wires the child controllers and adds the tabs, then LoadOptions
 * restores the divider position and the saved tab, which SaveOptions writes back. Each tab is
 * loaded through its own callback. When the shown connection changes while a group is selected,
 * the selected tab reloads and the tab buttons refresh.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardGroupViewController : BaseDashboardViewController
    {
        /// <summary>
        /// Supplies the entries shown in the list tab. Only the source constructor sets it, so a
        /// controller built from a handle or coder leaves it null.
        /// </summary>
        readonly IConnectionSourceMac connectionSource;
        readonly ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
        readonly ConnectionListViewController connectionListViewController = new ConnectionListViewController(OptionExtension.DashboardGroupGridViewInfo);
        readonly ConnectionHandbookViewController handbookViewController = new ConnectionHandbookViewController();

        public DashboardGroupViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]        
        public DashboardGroupViewController (NSCoder coder) : base (coder)
        {
        }

        public DashboardGroupViewController(IConnectionSourceMac source) : base("DashboardGroupView")
        {
            connectionSource = source;
        }

        /// <summary>
        /// Casts the base view, so the nib's root view must be a DashboardGroupView or this throws
        /// InvalidCastException.
        /// </summary>
        public new DashboardGroupView View => (DashboardGroupView)base.View;

		public override void AwakeFromNib()
		{
            // The delegate keeps the actions pane at a fixed size while the split view resizes.
            this.splitview.Delegate = new DelegateNSSplitView(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

			cvActionPanelContainer.AddSubview(actionPanelViewController.View);
			// Embedding comes after AddSubview, since constraints to the container need the view
			// already inside it.
			actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            Resizer.EnableSmallFontInWindow(boxActions);

            connectionListViewController.ShowSubConnectionParentName = true;
            connectionListViewController.AllowGroups = true;
            connectionListViewController.AllowCredentials = true;
            connectionListViewController.BorderType = NSBorderType.BezelBorder;

			var btnRunMacro = actionPanelViewController.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
            var btnEdit = actionPanelViewController.Add(MainMenuManager.EditMenuManager.MnuProperties);

            // Tab order sets the indexes saved in options: 0 is entries, 1 is overview and 2 is
            // handbook. The fifth argument is the tab's condition, null here, and the last is the
            // callback that loads the tab.
            tabView.AddTabPage(connectionListViewController.View, UIResources.gbEntries, Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, ConnectionListDidChange);
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, ConnectionOverviewDidChange);
            tabView.AddTabPage(handbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, ShouldShowHandbook, LoadHandbook);
            tabView.RefreshButtons();

			// Runs after the tabs are added because it checks the saved index against TabCount.
			LoadOptions();

            base.AwakeFromNib();
		}

		public void LoadOptions()
		{
            this.splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 175, 0);

			var selectedTab = OptionExtension.DashboardGroupSelectedTab;

            // Out-of-range indexes fall back to the first tab, so a saved 3 with three tabs, or a
            // saved -1, both become 0.
            if (OptionExtension.DashboardGroupSelectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
		}

        public void ReloadConnections()
        {
            ConnectionListDidChange();
        }

        public override void SaveOptions()
        {
            OptionExtension.DashboardGroupSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// Returns false with no current connection. Otherwise it returns true only when handbooks
        /// are supported, the user has Update rights on the entry, the data source is online and
        /// the entry is not private.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            var connection = ConnectionModel?.Connection;

            if (connection == null)
            {
                return false;
            }

            return HandbookManager.IsSupported()
                  && SecurityRoleManager.HasAccess(connection, SecurityRoleRight.Update)
                  && !DataSourceManager.DataSource.IsOffline
                  && !PrivateConnectionManager.IsPrivateConnection(connection);
        }

        public override void ViewWillAppear()
        {
            tabView.RefreshButtons();
        }

        /// <summary>
        /// Reloads the visible tab only while a group is selected. The base handler runs in every
        /// case, after the reload.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (IsGroupSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        void LoadHandbook()
        {
            handbookViewController.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        /// <summary>
        /// Does nothing without a model. Otherwise it sets the loaded group first, then loads the
        /// source's current connections.
        /// </summary>
        void ConnectionListDidChange()
        {
            if (ConnectionModel != null)
            {
                connectionListViewController.LoadedGroup = ConnectionModel.Group;
                connectionListViewController.LoadConnections(connectionSource.CurrentConnections);
            }
        }

        void ConnectionOverviewDidChange()
        {
            LoadConnectionOverview(true);
        }

        class DelegateNSSplitView : NSSplitViewDelegate
        {
            readonly DashboardGroupViewController controller;

            public DelegateNSSplitView(DashboardGroupViewController controller)
            {
                this.controller = controller;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                // Returns false only for the actions pane, so when the window resizes the split
                // view hands the size change to the other pane.
                return !ReferenceEquals(view, controller.svActionsPane);
            }
        }
    }
}
