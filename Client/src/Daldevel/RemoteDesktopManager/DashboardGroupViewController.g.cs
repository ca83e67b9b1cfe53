using System;

using AppKit;
using Client;
using Client.Controls;
using Client.Controls.Table;
using Client.Controls.UIGrid;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO.MemoryMappedFiles;
using System.Linq;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardGroupView")]
	public class DashboardGroupView : RDMBaseView
	{
		public DashboardGroupView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public DashboardGroupView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
		
	}
	
	[Register ("DashboardGroupViewController")]
	public class DashboardGroupViewController : BaseDashboardViewController
	{
		#region Constructors
		
		// The IntPtr and initWithCoder constructors are required for items that need 
		// to be able to be created from a xib rather than from managed code
		
		public DashboardGroupViewController (IntPtr handle) : base (handle)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		[Export ("initWithCoder:")]
		public DashboardGroupViewController (NSCoder coder) : base (coder)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		public DashboardGroupViewController (IConnectionSourceMac source) 
			: base ("DashboardGroupViewController")

		{
			this.source = source;
		}
		
		#endregion

		private readonly IConnectionSourceMac source;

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

		private readonly ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
        private readonly ConnectionListViewController connectionListViewController = new ConnectionListViewController(OptionManager.OptionExtension.DashboardGroupGridViewInfo);
		private readonly ConnectionHandbookViewController connectionHandbookViewController = new ConnectionHandbookViewController();
   
		public new DashboardGroupView View {
			get { return (DashboardGroupView)base.View; }
		}
		
		#region Methods

        public override void AwakeFromNib()
        {
            splitview.Delegate = new SplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;  

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

			tabView.TranslatesAutoresizingMaskIntoConstraints = false;

			cvActionPanelContainer.AddSubview(actionPanelViewController.View);
			actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

			UIManager.InitializeGroupBoxForDashboard(boxActions);

			connectionListViewController.ShowSubConnectionParentName = true;
			connectionListViewController.AllowGroups = true;
			connectionListViewController.AllowCredentials = true;
			connectionListViewController.BorderType = NSBorderType.BezelBorder;          

			actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
			ActionPanelViewController.DashboardButton properties = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuProperties);
           
            tabView.AddTabPage(connectionListViewController.View, UIResources.gbEntries, Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, () => { LoadConnections(); });
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => { LoadConnectionOverview(true); });
            tabView.AddTabPage(connectionHandbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => { return ShouldShowHandbook(); }, () => { ReloadHandbook(); });


            tabView.RefreshButtons();

            LoadOptions();
            base.AwakeFromNib();
        }

        public void LoadOptions()
		{
			splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 175, 0);
			int tabIndex = OptionManager.OptionExtension.DashboardGroupSelectedTab;
			if ((OptionManager.OptionExtension.DashboardGroupSelectedTab >=  tabView.TabCount) || (tabIndex < 0))
			{
				tabIndex = 0;
			}

			tabView.SelectedTab = tabIndex;
		}

        public void ReloadConnections()
        {
			LoadConnections();
        }

        public override void SaveOptions()
		{
			OptionManager.OptionExtension.DashboardGroupSelectedTab = tabView.SelectedTab;
		}

		public bool ShouldShowHandbook()
		{
			if (this.ConnectionModel == null) { return false; }
			if (this.ConnectionModel.Connection == null) { return false; }
			if (!HandbookManager.IsSupported) { return false; }
			if (!SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.ControlView)) { return false; }
			if (DataSourceManager.DataSource.IsOffline) { return false; }

			return true;
		}

        public override void ViewWillAppear()
        {
			tabView.RefreshButtons();
        }

        #endregion


        #region Override Can Perform Action Methods

        protected override void ConnectionDidChange()
        {
            if (IsGroupSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        #endregion


        #region Private

        private void ReloadHandbook()
        {
            connectionHandbookViewController.LoadConnectionInControls(ConnectionModel?.Connection);
        }

		private void LoadConnections()
		{
			if (this.ConnectionModel != null)
			{
				connectionListViewController.LoadedGroup = ConnectionModel.Group;
				connectionListViewController.LoadConnections(source.CurrentConnections);
			}
		}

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

		private class SplitViewDelegate : NSSplitViewDelegate
		{
			private readonly DashboardGroupViewController _owner;

			public SplitViewDelegate(DashboardGroupViewController owner)
			{
				_owner = owner;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				return view != _owner.svActionsPane;
			}
		}

		#endregion
	}
}
