/*
 * Builds the security management dialog, with one tab for each section that the current user's
 * rights, the security manager's feature flags and the data source type allow. For each tab,
 * AwakeFromNib adds a name node to a tree model shown in the outline view and adds the tab's view
 * to the tab view, so list row i and tab item i refer to the same page. The open mode picks the
 * tab that starts selected. CurrentTabIndex follows the tree controller's selection through an
 * observer registered at the end of AwakeFromNib. RefreshData and Release pass each call on to
 * every tab's view controller.
 */
using System;
using Foundation;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementViewController")]
    public class SecurityManagementViewController : BaseViewController
    {
        /// <summary>
        /// Only the mode constructor sets this, so it keeps its default value when the controller
        /// comes from a handle or a nib.
        /// </summary>
        private readonly SecurityManagementOpenMode openMode;

        /// <summary>
        /// AwakeFromNib fills this in display order, and Release sets it to null, so RefreshData
        /// must not run after Release.
        /// </summary>
        private TabPage<BaseSecurityManagementViewController>[] TabPages;

        public SecurityManagementViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementViewController(NSCoder coder) : base(coder)
        {
        }

        public SecurityManagementViewController(SecurityManagementOpenMode initialSecurityManagementOpenMode) : base("SecurityManagementViewController", NSBundle.MainBundle)
        {
            this.openMode = initialSecurityManagementOpenMode;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmSecurityManagement_WizardTitle;
            this.headerView.Image = Managers.ImageResources.RibbonSecurityGroupLarge;

            // DialogHost can be null; when it is set, the OK button is relabelled and Cancel is
            // hidden, which leaves a single close action.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = UIResources.butClose;
                this.DialogHost.CancelButton.Hidden = true;
            }

			// The order of the Add calls fixes the tab order: Users, Roles, Repositories, User
			// locked, Licenses, Security groups, each added only when its conditions hold.
			var tabPages = new List<TabPage<BaseSecurityManagementViewController>>();

			if (this.allowManageUsers)
            {
				tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.gbUsers, new SecurityManagementUsersTabViewController(this)));				
			}
			
            // The Roles tab needs custom or Active Directory role support as well as the role
            // right.
            if (this.securityManager.IsCustomRoleSupported || this.securityManager.IsActiveDirectoryRoleSupported)
            {
                if (this.allowManageRoles)
                {
					tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.gbUserGroups, new SecurityManagementRolesTabViewController(this)));					
				}
			}

            if (this.securityManager.IsRepositorySupported)
            {
                if (this.allowManageRepositories)
                {
					tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.gbRepositories, new SecurityManagementRepositoriesTabViewController(this)));					
				}
			}

			// The user-locked tab depends only on the data source being Cloud, with no right
			// check.
			if (Managers.ConnectionManager.DataSource.DataSourceType == DataSourceType.Cloud)
			{
				tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.lblUserLocked, new SecurityManagementUserLockedTabViewController(this)));
			}

			if (this.securityManager.IsLicensesSupported)
			{
				if (this.allowManageFunctionalities)
				{
					tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.gbLicense, new SecurityManagementLicensesTabViewController(this)));
				}
			}

			if (this.allowManageSecurityGroup)
			{
				if (this.securityManager.UseLegacySecurity)
				{
					tabPages.Add(new TabPage<BaseSecurityManagementViewController>(UIResources.gbSecurityGroups, new SecurityManagementGroupsTabViewController(this)));
				}
			}

			this.TabPages = tabPages.ToArray();

			this.ovSecurityManagementTabsNames.Delegate = new SecurityManagementTabsNamesDelegate();
            // The preferred size starts from the view's frame and grows to the largest tab plus 40
            // in height and 149 in width; a 500x300 tab in a 600x320 frame gives 649x340.
            var searchOptionsLargestHeight = this.View.Frame.Height;
            var searchOptionsWidth = this.View.Frame.Width;
			// If no tab matches the open mode, this stays 0 and the first row is selected.
			int selectedIndex = 0;
			for (var i = 0; i < this.TabPages.Length; i++)
			{
                var tabPage = this.TabPages[i];

			    // The name node and the tab item are added in the same pass, which keeps their
			    // indexes aligned.
			    this.securityManagementTabsNamesModel.InsertObject(new TreeNode(tabPage.Label.ToNSString()));
				var newItem = new NSTabViewItem();
				newItem.View = tabPage.ViewController.View;

                var tmpHeight = newItem.View.Frame.Height + 40;
                var tmpWidth = newItem.View.Frame.Width + 149;

                if (searchOptionsLargestHeight < tmpHeight)
                    searchOptionsLargestHeight = tmpHeight;

                if (searchOptionsWidth < tmpWidth)
                    searchOptionsWidth = tmpWidth;

				this.tvSecurityManagementTabs.Add(newItem);

				if ((tabPage.ViewController is SecurityManagementUsersTabViewController &&
				     this.openMode == SecurityManagementOpenMode.Users) ||
				    (tabPage.ViewController is SecurityManagementGroupsTabViewController &&
				     this.openMode == SecurityManagementOpenMode.SecurityGroup) ||
				    (tabPage.ViewController is SecurityManagementRepositoriesTabViewController &&
				     this.openMode == SecurityManagementOpenMode.Repositories) ||
				    (tabPage.ViewController is SecurityManagementRolesTabViewController &&
				     this.openMode == SecurityManagementOpenMode.Roles) ||
					(tabPage.ViewController is SecurityManagementLicensesTabViewController &&
					 this.openMode == SecurityManagementOpenMode.Licenses))
				{
					selectedIndex = i;
				}

				// This is assigned on every pass, so after the loop it holds the maximum over all
				// tabs; with no tabs it is never assigned.
				this.View.PreferredSize = new CoreGraphics.CGSize(searchOptionsWidth, searchOptionsLargestHeight);
			}

			// SelectRow with true extends the current selection, so row 0 is cleared first to
			// leave only selectedIndex selected.
			this.ovSecurityManagementTabsNames.DeselectRow(0);
			this.ovSecurityManagementTabsNames.SelectRow(selectedIndex, true);
			// IndexAtPosition(0) gives the top-level row of the tree controller's selection.
			this.CurrentTabIndex = this.tcSecurityManagementTabs.SelectionIndexPath.IndexAtPosition(0);
			this.ObservingHandler.StartObserving(this.tcSecurityManagementTabs, "selectionIndexPath", NSKeyValueObservingOptions.Initial, this.ovSecurityManagementTabsNames_Observer);
		}

		/// <summary>
		/// This KVO callback ignores its arguments and re-reads the selection from the tree
		/// controller.
		/// </summary>
		private void ovSecurityManagementTabsNames_Observer(string n, NSObject o, NSDictionary c)
		{
			this.CurrentTabIndex = this.tcSecurityManagementTabs.SelectionIndexPath.IndexAtPosition(0);			
		}

        public void RefreshData()
        {
            foreach (var t in this.TabPages)
            {
                t.ViewController.RefreshDataList();
            }
        }

		/// <summary>
		/// Tabs are released only when the base release returns true; a false return leaves
		/// TabPages untouched.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			TabPages?.ForEach(t => t.ViewController?.Release());
			TabPages = null;
			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// This creates the empty model that AwakeFromNib fills with tab names.
			this.securityManagementTabsNamesModel = new SimpleTreeModel();
		}

		/// <summary>
		/// Each allow property needs its data source right and needs that section not to be handled
		/// by the web UI, and it is re-evaluated on every read.
		/// </summary>
		private bool allowManageUsers
        {
            get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.OpenSecurityManager) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Users); }
        }

        private bool allowManageRoles
        {
            get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageRole) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Roles); }
        }

        private bool allowManageRepositories
        {
            get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageRepositories) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Repositories); }
        }

        private bool allowManageSecurityGroup
        {
            get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageSecurityGroup) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.SecurityGroup); }
        }

        private bool allowManageFunctionalities
        {
            get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageLicense) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Licenses); }
        }

        /// <summary>
        /// The first read with nothing set falls back to SecurityManager.DefaultManager; setting
        /// null makes the next read fetch the default again.
        /// </summary>
        private ISecurityManager securityManager
        {
            get
            {
                if (this.secMang == null)
                {
                    this.secMang = SecurityManager.DefaultManager;
                }

                return this.secMang;
            }
            set
            {
                this.secMang = value;
            }
        }
        private ISecurityManager secMang;

		/// <summary>
		/// The setter wraps the write in WillChangeValue and DidChangeValue so that key-value
		/// observers of currentTabIndex are notified.
		/// </summary>
		[Export("currentTabIndex")]
		public nuint CurrentTabIndex
		{
			get { return this.currentTabIndex; }
			set {
				this.WillChangeValue("currentTabIndex");
				this.currentTabIndex = value;
				this.DidChangeValue("currentTabIndex");
			}
		}
		private nuint currentTabIndex = 0;

		/// <summary>
		/// Key-value coding users must use the exported key securityManagementTabsNameModel, with a
		/// singular Name.
		/// </summary>
		[Export("securityManagementTabsNameModel")]
        public SimpleTreeModel SecurityManagementTabsNamesModel
        {
            get { return this.securityManagementTabsNamesModel; }
            set { this.securityManagementTabsNamesModel = value;}
        }
        private SimpleTreeModel securityManagementTabsNamesModel;

        /// <summary>
        /// The cast throws InvalidCastException if the nib's view is not a SecurityManagementView.
        /// </summary>
        public new SecurityManagementView View
		{
			get { return (SecurityManagementView)base.View; }
		}

		/// <summary>
		/// Every row gets the outline view's "DataCell" view, with this delegate as owner.
		/// </summary>
		private class SecurityManagementTabsNamesDelegate : NSOutlineViewDelegate
		{
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				return (NSTableCellView)outlineView.MakeView("DataCell", this);
			}
		}

		#region Outlets
		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSOutlineView ovSecurityManagementTabsNames { get; set; }

		[Outlet]
		private NSTreeController tcSecurityManagementTabs { get; set; }

		[Outlet]
		private NSTabView tvSecurityManagementTabs { get; set; }

		/// <summary>
		/// This disposes each outlet that is set and then clears it to null.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (ovSecurityManagementTabsNames != null)
			{
				ovSecurityManagementTabsNames.Dispose();
				ovSecurityManagementTabsNames = null;
			}

			if (tcSecurityManagementTabs != null)
			{
				tcSecurityManagementTabs.Dispose();
				tcSecurityManagementTabs = null;
			}

			if (tvSecurityManagementTabs != null)
			{
				tvSecurityManagementTabs.Dispose();
				tvSecurityManagementTabs = null;
			}
		}

		#endregion

	}
}
