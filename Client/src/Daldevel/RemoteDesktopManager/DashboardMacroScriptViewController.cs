/*
 * Drives the dashboard page for a macro or script entry. The layout is a split view with an
 * actions pane of three Edit menu buttons beside a tab view holding overview and handbook pages.
 * AwakeFromNib builds these from the nib outlets and then calls LoadOptions, which restores the
 * divider and the tab index that SaveOptions stored. ConnectionDidChange reloads the selected tab
 * only while a session tool is selected.
 */
using System;
using AppKit;
using Foundation;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashboardMacroScriptViewController")]
	public class DashboardMacroScriptViewController : BaseDashboardViewController
	{
		#region Fields

		private ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
		private ConnectionHandbookViewController _handbookController = new ConnectionHandbookViewController();

		#endregion

		#region Constructor

		public DashboardMacroScriptViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public DashboardMacroScriptViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the nib named DashboardMacroScriptView.
		/// </summary>
		public DashboardMacroScriptViewController() : base("DashboardMacroScriptView") { }

		#endregion

		#region Properties

		/// <summary>
		/// The typed cast throws InvalidCastException if the nib's root view is not a
		/// DashboardMacroScriptView.
		/// </summary>
		public new DashboardMacroScriptView View
		{
			get
			{
				return (DashboardMacroScriptView)base.View;
			}
		}

		#endregion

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

		#endregion
		
		#region Methods
		
		public override void AwakeFromNib()
		{
			this.splitview.Delegate = new DashboardNSSplitViewDelegate(this);

			this.View.PreventDrawingWithSubViews = false;
			this.View.BackgroundColour = NSColor.WindowBackground;
			rightBox.FillColor = ColorConstants.DashboardDarkBackground;

			// Lets the tab view be placed by Auto Layout constraints instead of its autoresizing
			// mask.
			this.tabView.TranslatesAutoresizingMaskIntoConstraints = false;

			#region actions panel

			// The action panel view must be in the container before its constraints are reset to
			// embed it.
			cvActionPanelContainer.AddSubview(actionPanelViewController.View);
			actionPanelViewController.View.ResetConstraintsForEmbedding(this.cvActionPanelContainer);

			UIManager.InitializeGroupBoxForDashboard(boxActions);
			
			#region add buttons
            // Each Add wraps an Edit menu item in a button.
            var buttonRunMacro = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacro);
            var buttonAddEntry  = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
            var buttonEdit  = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection);

			#endregion
			#endregion
			#region Pane right
			#region Show Description
			this.tabView.AddTabPage(this.overviewPanelView, UIResources.gbOverview, Properties.Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => this.LoadConnectionOverview(true));

			// The handbook page gets ShouldShowHandbook as its condition and loads the current
			// connection on demand.
			this.tabView.AddTabPage(this._handbookController.View, UIResources.gbHandbook, Properties.Resources.HandbookTemplate, NSColor.Clear, this.ShouldShowHandbook, () =>
			{ 
				this.LoadHandbookConnection(); 
			});

			this.tabView.RefreshButtons();
			#endregion
			// Runs after both pages are added, because LoadOptions checks the saved index against
			// TabCount.
			this.LoadOptions();
			#endregion

            base.AwakeFromNib();
		}

		public void LoadOptions()
		{
			// Places divider 0 275 points beyond its minimum position.
			this.splitview.SetPositionOfDivider(this.splitview.MinPositionOfDivider(0) + 275, 0);
			
			var index = OptionManager.OptionExtension.DashboardMacroScriptSelectedTab;

			// With two pages, a stored 2 or -1 falls back to 0, while 1 is kept.
			if (OptionManager.OptionExtension.DashboardMacroScriptSelectedTab >= this.tabView.TabCount || index < 0)
			{
				index = 0;
			}

			this.tabView.SelectedTab = index;
		}

		public override void SaveOptions()
		{
			OptionManager.OptionExtension.DashboardMacroScriptSelectedTab = this.tabView.SelectedTab;
		}
		
		/// <summary>
		/// Returns true only when a connection is loaded, handbooks are supported, read access is
		/// granted and the data source is online.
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

			if (HandbookManager.IsSupported)
			{
				if(SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.Read))
				{
					return !DataSourceManager.DataSource.IsOffline;
				}
			}

			return false;
		}

		public override void ViewWillAppear()
		{
			this.tabView.RefreshButtons();
		}

		protected override void ConnectionDidChange()
		{
			// Reloads only while a session tool is selected; the base call runs in every case.
			if (this.IsSessionToolSelected)
			{
				this.tabView.ReloadSelectedTab();
				this.tabView.RefreshButtons();
			}

			base.ConnectionDidChange();
		}

		private void LoadHandbookConnection()
		{
			// Passes null when no connection model is set.
			this._handbookController.LoadConnectionInControls(this.ConnectionModel?.Connection);
		}

		/// <summary>
		/// Disposes and clears each outlet that is set, so repeated calls do nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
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
		#endregion

		#region Nested types

		private class DashboardNSSplitViewDelegate : NSSplitViewDelegate
		{
			private readonly DashboardMacroScriptViewController controller;

			public DashboardNSSplitViewDelegate(DashboardMacroScriptViewController controller)
			{
				this.controller = controller;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				// Returns false for the actions pane, so during a resize only the other panes
				// change size.
				return view != this.controller.svActionsPane;
			}
		}

		#endregion
	}
}
