/*
 * Builds the dashboard page for a document entry: a split view with an action panel on one side
 * and a tab view with overview and handbook tabs on the other. AwakeFromNib wires up the outlets,
 * fills the action panel with existing edit-menu items and registers each tab with a load
 * callback. It then calls LoadOptions to restore the divider position and the last selected tab.
 * SaveOptions writes the selected tab back to the options, and ConnectionDidChange reloads the
 * current tab while a document is selected. A nested split-view delegate keeps the actions pane
 * out of automatic resizing.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardDocumentViewController")]
    public class DashboardDocumentViewController : BaseDashboardViewController 
    {
        #pragma warning disable 0169
        #pragma warning disable 0649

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

        #pragma warning restore 0169
        #pragma warning restore 0649

        /// <summary>
        /// Created once per controller; AwakeFromNib embeds its view into cvActionPanelContainer.
        /// </summary>
        private readonly ActionPanelViewController actionViewController = new ActionPanelViewController();
        private readonly ConnectionHandbookViewController handbookViewController = new ConnectionHandbookViewController();

        public DashboardDocumentViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public DashboardDocumentViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public DashboardDocumentViewController() : base("DashboardDocumentViewController")
        {
            Initialize();
        }
     
        public new DashboardDocumentView View
        {
            get { return (DashboardDocumentView)base.View; }
        }

        public override void AwakeFromNib()
        {
            var that = this;
            // The delegate keeps a reference back to this controller so it can compare views
            // against the svActionsPane outlet.
            splitview.Delegate = new DashboardDocumentViewControllerDelegate(that);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // Turned off so that constraints, not the autoresizing mask, decide the tab view's
            // layout.
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The action panel view is added to the container first, and only then are its
            // constraints reset against that container.
            cvActionPanelContainer.AddSubview(actionViewController.View);
            actionViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            UIManager.InitializeGroupBoxForDashboard(boxActions);

            // The panel reuses the edit menu's existing items, in this order, as its action list.
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuOpenConnection);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDocumentView);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuExportDocument);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuUpdateDocument);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
            actionViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection);

            // The overview tab passes null for its visibility check. The handbook tab uses
            // ShouldShowHandbook, and its loader passes the current connection, or null when there
            // is no model.
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => this.LoadConnectionOverview(true));
            tabView.AddTabPage(handbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, (() => this.ShouldShowHandbook()), (() => { handbookViewController.LoadConnectionInControls(ConnectionModel != null ? ConnectionModel.Connection : null); }));

            // Refreshed once both tab pages have been registered.
            this.tabView.RefreshButtons();

            // Runs after the tabs are added, because LoadOptions checks the saved index against
            // TabCount.
            this.LoadOptions();
            base.AwakeFromNib();
        }

        public void LoadOptions()
        {       
            // Places the divider 275 points past its minimum position; for example, at 275 when
            // the minimum is 0.
            this.splitview.SetPositionOfDivider(this.splitview.MinPositionOfDivider(0) + 275, 0);
            var t = OptionManager.OptionExtension.DashboardDocumentSelectedTab;
            // A saved index outside 0..TabCount-1 falls back to the first tab; with two tabs, a
            // stored 2 or -1 becomes 0.
            if (OptionManager.OptionExtension.DashboardDocumentSelectedTab >= this.tabView.TabCount || t < 0)
            {
                t = 0;
            }
            this.tabView.SelectedTab = t;
        }

        public override void SaveOptions()
        {
            // Stores the raw index; LoadOptions checks its range when reading it back.
            OptionManager.OptionExtension.DashboardDocumentSelectedTab = this.tabView.SelectedTab;
        }

        /// <summary>
        /// Returns true only when there is a model with a connection, handbooks are supported, the
        /// user has write access to that connection and the data source is not offline; any missing
        /// condition gives false.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (this.ConnectionModel == null)
                return false;

            if (this.ConnectionModel.Connection == null)
                return false;

            if (HandbookManager.IsSupported)
                if (SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.WriteConnection))
                    if (!DataSourceManager.DataSource.IsOffline)
                        return true;

            return false;
        }

        public override void ViewWillAppear()
        {
            // Refreshes the tab buttons each time the view is about to appear.
            this.tabView.RefreshButtons();
        }

        protected override void ConnectionDidChange()
        {
            // Reloads the tab only while a document is selected; the base handler runs in every
            // case afterwards.
            if (this.IsDocumentSelected)
            {
                this.tabView.ReloadSelectedTab();
                this.tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        private class DashboardDocumentViewControllerDelegate : NSSplitViewDelegate
        {
            private readonly DashboardDocumentViewController parentController;

            public DashboardDocumentViewControllerDelegate(DashboardDocumentViewController parentController)
            {
                this.parentController = parentController;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                // Returning false for the actions pane keeps its size fixed when the split view
                // resizes, so the other pane takes up the change.
                return view != parentController.svActionsPane;
            }
        }
    }
}
