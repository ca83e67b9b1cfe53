/*
 * Drives the dashboard page shown for a credential entry. A split view holds an actions pane of
 * buttons that wrap Edit menu commands, beside a tab view with overview, referenced-by and
 * handbook pages, plus a logs page in the enterprise edition. AwakeFromNib builds all of this once
 * from the nib outlets. LoadOptions then restores the divider and the last selected tab, which
 * SaveOptions writes back to the options store. Each tab page carries a loader lambda that pulls
 * data for the current ConnectionModel, and ConnectionDidChange reloads the selected tab whenever
 * a credential is selected.
 */
using System;
using AppKit;
using Foundation;
using System.Linq;
using System.Collections.Generic;
using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using static Daldevel.RemoteDesktopManager.ActionPanelViewController;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashboardCredentialViewController")]
	public class DashboardCredentialViewController : BaseDashboardViewController
	{
		#region Fields

		/// <summary>
		/// Hosts the action buttons; its view is embedded into cvActionPanelContainer during
		/// AwakeFromNib.
		/// </summary>
		private ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
		/// <summary>
		/// Kept so that ViewWillAppear and ConnectionDidChange can rebind it to the current custom
		/// clipboard menu item; it stays null until AwakeFromNib has run.
		/// </summary>
		private DashboardButton mnuClipboardCustom1 = null;
		
		/// <summary>
		/// Holds the last result of LoadLinkedConnections and is replaced on each load.
		/// </summary>
		private Connection[] _linkedConnections;
		
		/// <summary>
		/// Lists the entries that link to the current credential; it is configured in AwakeFromNib
		/// and shown on the referenced-by tab.
		/// </summary>
		private ConnectionListViewController _referencedByConnectionListVC = new ConnectionListViewController(OptionManager.OptionExtension.DashboardCredentialListViewInfo);
		private ConnectionHandbookViewController _handbookController = new ConnectionHandbookViewController();
		/// <summary>
		/// Built with a new Connection; LoadLogsConnection later loads the dashboard's current
		/// connection into it.
		/// </summary>
		private ConnectionLogListViewController _connectionLogListViewController = new ConnectionLogListViewController(new Connection());
		#endregion

		#region Constructor

		public DashboardCredentialViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public DashboardCredentialViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the nib named DashboardCredentialView.
		/// </summary>
		public DashboardCredentialViewController() : base("DashboardCredentialView") { }

		public bool ShowSubConnections => true;

		#endregion

		#region Properties

		/// <summary>
		/// Hides the base View with a typed version; the cast throws InvalidCastException if the
		/// nib's root view is not a DashboardCredentialView.
		/// </summary>
		public new DashboardCredentialView View
		{
			get
			{
				return (DashboardCredentialView)base.View;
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
			// The delegate keeps the actions pane at its size when the split view resizes; see
			// DashboardNSSplitViewDelegate.
			this.splitview.Delegate = new DashboardNSSplitViewDelegate(this);

			this.View.PreventDrawingWithSubViews = false;
			this.View.BackgroundColour = NSColor.WindowBackground;
			rightBox.FillColor = ColorConstants.DashboardDarkBackground;
			#region actions panel

			UIManager.InitializeGroupBoxForDashboard(boxActions);

			// The action panel view must be inside the container before its constraints are reset
			// to embed it there.
			cvActionPanelContainer.AddSubview(actionPanelViewController.View);
			actionPanelViewController.View.ResetConstraintsForEmbedding(this.cvActionPanelContainer);

			#region referenced by setup

			// These settings are applied before the list view is added as a tab page: no groups,
			// parent names shown for sub connections, no option filter, and credentials not
			// allowed.
			this._referencedByConnectionListVC.ShowGroups = false;
			this._referencedByConnectionListVC.BorderType = NSBorderType.BezelBorder;
			this._referencedByConnectionListVC.ShowSubConnectionParentName = true;
			this._referencedByConnectionListVC.UseOptionFilter = false;
			this._referencedByConnectionListVC.AllowCredentials = false;
			#endregion
			#region add buttons
            
			// Each Add wraps an Edit menu item in a button. Only the custom clipboard button is
			// kept in a field, because its menu item is rebound later.
			var buttonPass = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuPasswordView);
			var buttonOTP = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuViewOTP);
			this.mnuClipboardCustom1 = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom1);
			var buttonCheckOut = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut);
			var buttonCheckIn = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn);
			var buttonOpenURL = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl);
			var buttonClipboardUserNameAndPassword = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserNameAndPassword);
			var buttonClipboardUserName = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserName);
			var buttonClipboardPassword = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardPassword);
			var buttonClipboardDomain = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuClipboardDomain);

			var buttonRunMacro = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuRunTypingMacro);

			var buttonAddEntry = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
			var buttonProperties = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuProperties);

			#endregion
			#endregion
			#region Pane right

			#region Show Description
            
			// Fills the referenced-by list at load if a connection model is already set.
			if (this.ConnectionModel != null)
            {
            	this.LoadOverviewHyperlinkContent(this.ConnectionModel.Connection);
            }
            
			#endregion

			// Each AddTabPage call takes the page view, title, icon, border colour, an optional
			// condition and a loader; the overview loader reloads the connection overview.
			this.tabView.AddTabPage(this.overviewPanelView, UIResources.gbOverview, Properties.Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => this.LoadConnectionOverview(true));

			// The referenced-by loader re-queries linked connections, so the list follows the
			// current entry rather than the one present at load.
			this.tabView.AddTabPage(this._referencedByConnectionListVC.View, UIResources.gbReferencedBy, Properties.Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, () =>
			{
				if (this.ConnectionModel != null) { this.LoadOverviewHyperlinkContent(this.ConnectionModel.Connection); }
			});

			// The handbook page gets ShouldShowHandbook as its condition.
			this.tabView.AddTabPage(this._handbookController.View, UIResources.gbHandbook, Properties.Resources.HandbookTemplate, NSColor.Clear, this.ShouldShowHandbook, () =>
			{ 
				this.LoadHandbookConnection(); 
			});

			// The logs page is added only in the enterprise edition, so the number of pages
			// differs between editions.
			if (RegistrationManager.IsEnterpriseEdition)
			{
				this.tabView.AddTabPage(this._connectionLogListViewController.View, UIResources.gbLogs, Properties.Resources.LogsTemplate, NSColor.Clear, null, () =>
				{
					this.LoadLogsConnection(); 
				});
			}
			
			// Refreshes the buttons once, after all pages have been added.
			this.tabView.RefreshButtons();
			#endregion
			// LoadOptions must run after the pages exist, because it checks the saved tab index
			// against TabCount.
			this.LoadOptions();
            base.AwakeFromNib();
		}

		public void LoadOptions()
		{
			// Places divider 0 175 points beyond its minimum position.
			this.splitview.SetPositionOfDivider(this.splitview.MinPositionOfDivider(0) + 175, 0);

			var index = OptionManager.OptionExtension.DashboardCredentialSelectedTab;

			// Saved indexes out of range fall back to the first tab. With four pages, a stored 4
			// or -1 both give 0, while a stored 3 is kept.
			if (OptionManager.OptionExtension.DashboardCredentialSelectedTab >= this.tabView.TabCount || index < 0)
			{
				index = 0;
			}

			this.tabView.SelectedTab = index;
		}

		public override void SaveOptions()
		{
			// Stores the current tab index so that LoadOptions can restore it next time.
			OptionManager.OptionExtension.DashboardCredentialSelectedTab = this.tabView.SelectedTab;
		}

		/// <summary>
		/// Returns true only when a connection is loaded, handbooks are supported, the user has
		/// read access to that connection and the data source is online; every other case gives
		/// false.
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
			// Rebinds the custom clipboard button to the menu manager's current item; the as cast
			// yields null if that item is not a ToolStripMenuItem. This needs AwakeFromNib to have
			// set the field.
			this.mnuClipboardCustom1.Item = UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom1 as ToolStripMenuItem;
			this.tabView.RefreshButtons();
		}

		protected override void ConnectionDidChange()
		{
			// Reloads only when a credential is the current selection; base.ConnectionDidChange
			// still runs in every case.
			if (this.IsCredentialSelected)
			{
				this.tabView.ReloadSelectedTab();
				this.tabView.RefreshButtons();

				// For on-behalf credentials, the Edit menu states are recomputed first and then
				// the custom clipboard button is rebound to the resulting item.
				if (this.ConnectionModel.Credentials.CredentialType == CredentialResolverConnectionType.OnBehalf)
				{
					UIManager.MainMenuManager.EditMenuManager.SetControlStates();
					this.mnuClipboardCustom1.Item = UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom1 as ToolStripMenuItem;
				}
			}

			base.ConnectionDidChange();
		}

		/// <summary>
		/// Copies each entry's LinkedConnection in order. An empty input gives an empty array, and
		/// the input must not be null.
		/// </summary>
		private Connection[] GetConnections(LinkedConnectionInfo[] linkedConnections)
		{
			var list = new List<Connection>();

			foreach (var item in linkedConnections)
			{
				list.Add(item.LinkedConnection);
			}

			return list.ToArray();
		}
		
		private void LoadLogsConnection()
		{
			// Passes null when no connection model is set.
			this._connectionLogListViewController.LoadConnectionInControls(this.ConnectionModel?.Connection);
		}

		private void LoadHandbookConnection()
		{
			this._handbookController.LoadConnectionInControls(this.ConnectionModel?.Connection);
		}

		/// <summary>
		/// Stores the resolved connections in the field and shows them in the referenced-by list.
		/// </summary>
		private void LoadLinkedConnections(LinkedConnectionInfo[] linkedConnections)
		{
			var _linkedConnections = this.GetConnections(linkedConnections);
			this._linkedConnections = _linkedConnections;

			this._referencedByConnectionListVC.LoadConnections(_linkedConnections);
		}

		private void LoadOverviewHyperlinkContent(Connection selectedConnection)
		{
			// Asks the data source engine for the entries linked to the selected connection.
			var linkedConnections = EngineCurrencyManager.DataSourceEngine.FindLinkedConnections(selectedConnection);

			this.LoadLinkedConnections(linkedConnections);
		}

		/// <summary>
		/// Disposes each designer outlet that is set and clears it, so a second call does nothing.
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

		/// <summary>
		/// Split view delegate that keeps the actions pane's size fixed; the split view asks
		/// ShouldAdjustSize about each subview during a resize.
		/// </summary>
		private class DashboardNSSplitViewDelegate : NSSplitViewDelegate
		{
			private readonly DashboardCredentialViewController controller;

			public DashboardNSSplitViewDelegate(DashboardCredentialViewController controller)
			{
				this.controller = controller;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				// Returns false for the actions pane, so only the other panes absorb the size
				// change.
				return view != this.controller.svActionsPane;
			}
		}

		#endregion
	}
}
