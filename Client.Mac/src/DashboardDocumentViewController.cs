/*
 * Drives the document dashboard. After the nib loads, it fills an action panel with buttons for
 * open, check-out, check-in, export, update, add and edit menu items. It then builds two tabs:
 * overview, and a handbook tab with an access-based condition delegate. On a connection change it
 * reloads the selected tab, and it saves and restores the chosen tab through option settings. A
 * nested delegate keeps the actions pane from being resized by the split view.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utilities.Mac;
using Foundation;
using System;
using Client.Controls;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Utilities.CommandLine;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardDocumentViewController")]
	public partial class DashboardDocumentViewController : BaseDashboardViewController
	{
	    public DashboardDocumentViewController(IntPtr handle) : base(handle)
	    {
			// Every constructor calls Initialize, so setup runs however the controller is created:
			// from a native handle, from a coder, or from code.
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public DashboardDocumentViewController(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}

		public DashboardDocumentViewController() : base("DashboardDocumentViewController")
	    {
			this.Initialize();
		}

        #region Outlets

        [Outlet]
        private NSBox boxActions { get; set; }

        [Outlet]
        private NSView cvActionPanelContainer { get; set; }

        [Outlet]
        private NSBox rightBox { get; set; }

        [Outlet]
        private NSSplitView splitview { get; set; }

        [Outlet]
        private NSView svActionsPane { get; set; }

        [Outlet]
        private DashboardTabView tabView { get; set; }

        /// <summary>
        /// Disposes and clears each outlet; because of the null checks, repeat calls skip outlets
        /// that are already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.boxActions != null)
            {
                this.boxActions.Dispose();
                this.boxActions = null;
            }

            if (this.cvActionPanelContainer != null)
            {
                this.cvActionPanelContainer.Dispose();
                this.cvActionPanelContainer = null;
            }

            if (this.rightBox != null)
            {
                this.rightBox.Dispose();
                this.rightBox = null;
            }

            if (this.splitview != null)
            {
                this.splitview.Dispose();
                this.splitview = null;
            }

            if (this.svActionsPane != null)
            {
                this.svActionsPane.Dispose();
                this.svActionsPane = null;
            }

            if (this.tabView != null)
            {
                this.tabView.Dispose();
                this.tabView = null;
            }
        }

        #endregion

        #region Private variables

        /// <summary>
        /// Its view is embedded into cvActionPanelContainer in AwakeFromNib; the menu-item buttons
        /// are added there too.
        /// </summary>
        private readonly ActionPanelViewController _actionPanelViewController = new ActionPanelViewController();
        private readonly ConnectionHandbookViewController _connectionHandbookViewController = new ConnectionHandbookViewController();        

        #endregion

        #region Properties

        /// <summary>
        /// The cast throws InvalidCastException if the root view is not a DashboardDocumentView.
        /// </summary>
        public new DashboardDocumentView View => (DashboardDocumentView) base.View;

	    #endregion

		#region Override

	    /// <summary>
	    /// Outlets are available only from this point, so all layout and tab setup lives here and
	    /// ends with the base call.
	    /// </summary>
	    public override void AwakeFromNib()
	    {
            this.splitview.Delegate = new SplitviewDelegate(this);
            this.View.PreventDrawingWithSubViews = false;
            this.View.BackgroundColour = NSColor.WindowBackground;

            // rightBox backgournd color for Tabbar
            this.rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // Autolayout
            this.tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Action section
            this.cvActionPanelContainer.AddSubview(this._actionPanelViewController.View);
            this._actionPanelViewController.View.ResetConstraintsForEmbedding(this.cvActionPanelContainer);

            // The box setup runs before the buttons are added to the embedded panel.
            this.boxActions.CreateTitledBox();

            // The buttons follow this order, each built from an edit-menu item.
            var btnOpen = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuOpenConnection);
            var btnCheckOut = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuCheckOut);
            var btnCheckIn = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuCheckIn);
            var btnExport = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuExportDocument);
            var btnUpdate = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuUpdateDocument);
            var btnAdd = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuAddEntry);
            var btnEdit = this._actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuEditConnection);

            // tab options
            // Overview
            this.tabView.AddTabPage(this.overviewPanelView, Properties.UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () =>
            {
                // Load step for the overview tab (index 0), which has no condition delegate.
                this.LoadConnectionOverview();
            });

            // Handbook

            this.tabView.AddTabPage(this._connectionHandbookViewController.View, Properties.UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => this.ShouldShowHandbook(), () =>
            {
                // Load step for the handbook tab (index 1); ShouldShowHandbook is passed as its
                // condition.
                this.LoadConnectionInControsHandbook();
            });

            // Runs after both tabs exist, and LoadOptions follows because its range check needs
            // the final TabCount of 2.
            this.tabView.RefreshButtons();
            this.LoadOptions();

            base.AwakeFromNib();
		}

        public void LoadOptions()
        {
            // Puts the divider 275 points past its minimum position.
            this.splitview.SetPositionOfDivider(this.splitview.MinPositionOfDivider(0) + 275, 0);

            int tab = OptionManager.OptionExtension.DashboardDocumentSelectedTab;

            // Example: a saved value of 2 gives 2 >= 2, so it resets to 0, as does -1; saved
            // values 0 and 1 are kept.
            if (OptionManager.OptionExtension.DashboardDocumentSelectedTab >= this.tabView.TabCount || tab < 0)
            {
                tab = 0;
            }

            this.tabView.SelectedTab = tab;
        }

        public override void SaveOptions()
        {
            // Written under its own option key, separate from the data-entry dashboard's tab
            // index.
            OptionManager.OptionExtension.DashboardDocumentSelectedTab = this.tabView.SelectedTab;
        }

	    /// <summary>
	    /// Returns false for a missing model or connection before checking handbook support,
	    /// ReadTax access, online data source and private status; all four must pass.
	    /// </summary>
	    public bool ShouldShowHandbook()
	    {
	        if (this.ConnectionModel == null)
	        {
	            return false;
	        }

	        if (this.ConnectionModel.Connection == null)
	        {
	            return false;
	        }

	        if (HandbookManager.IsSupported() && SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.ReadTax) && !DataSourceManager.DataSource.IsOffline && !PrivateConnectionManager.IsPrivateConnection(this.ConnectionModel.Connection))
	        {
                return true;
            }

	        return false;
        }

        public override void ViewWillAppear()
        {
            // Refreshes the tab buttons on each appearance, not only during AwakeFromNib.
            this.tabView.RefreshButtons();
        }

        /// <summary>
        /// Whether the dashboard shows a document (the model holds one).
        /// </summary>
        private bool IsDocumentSelected => ConnectionModel?.Connection != null;

	    /// <summary>
	    /// Only reloads when a document is selected; the base handler runs either way, after the
	    /// reload.
	    /// </summary>
	    protected override void ConnectionDidChange()
		{
			if (this.IsDocumentSelected)
			{
			    this.tabView.ReloadSelectedTab();
			    this.tabView.RefreshButtons();
			}

			base.ConnectionDidChange();
		}

		#endregion

		#region Private event handlers

        void LoadConnectionInControsHandbook()
        {
            // A null model yields a null connection for the handbook controller.
            this._connectionHandbookViewController.LoadConnectionInControls(this.ConnectionModel == null ? null : this.ConnectionModel.Connection);
        }

        #endregion

        private class SplitviewDelegate : NSSplitViewDelegate
		{
			private readonly DashboardDocumentViewController _controller;

			public SplitviewDelegate(DashboardDocumentViewController controller)
			{
				this._controller = controller;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				// False for svActionsPane, so only the other subviews take up size changes of the
				// split view.
				return view != this._controller.svActionsPane;
			}
		}
	}
}
