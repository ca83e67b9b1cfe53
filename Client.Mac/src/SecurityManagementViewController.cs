/*
 * Builds a security management screen with an outline of tab names on one side and a tab view
 * holding one page per section the user may see. AwakeFromNib chooses which tab pages to create
 * from three inputs: the user's role rights, whether the data source offers a web interface for
 * that section, and which features the security manager supports. It fills the name tree model and
 * the tab view in the same loop, grows the preferred size to fit the largest page, and selects the
 * tab that matches the open mode given to the constructor. CurrentTabIndex then follows the tree
 * controller's selection through key-value observing. RefreshData and Release both work over the
 * tabs array built there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Client;
using Core.Macros.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementViewController")]
    public class SecurityManagementViewController : BaseViewController
    {
        private ISecurityManager securityManager;
        /// <summary>
        /// Built once in AwakeFromNib. Entry i is row i in the outline and item i in the tab view,
        /// because all three are filled in the same loop. It is null before AwakeFromNib and after
        /// Release, and RefreshData needs it to be set.
        /// </summary>
        private TabPage<BaseSecurityManagementViewController>[] tabs;
        /// <summary>
        /// Set only by the open-mode constructor. Under the handle and coder constructors it keeps
        /// the enum's default value.
        /// </summary>
        private SecurityManagementOpenMode securityManagementOpenMode;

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
        /// Disposes each outlet that is set and then nulls it, so a second call does nothing.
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
        #region Properties
        private nuint currentTabIndex = 0;
        [Export("currentTabIndex")]
        public nuint CurrentTabIndex
        {
            get => currentTabIndex;
            set
            {
                // The Will/Did pair sends key-value change notifications for the exported key, so
                // observers of "currentTabIndex" see the new value. A plain field write would go
                // unnoticed by them.
                WillChangeValue("currentTabIndex");
                currentTabIndex = value;
                DidChangeValue("currentTabIndex");
            }
        }


        /// <summary>
        /// Created empty in Initialize, and filled with one node per tab in AwakeFromNib.
        /// </summary>
        private SimpleTreeModel securityManagementTabsNameModel;


        [Export("securityManagementTabsNameModel")]
        public SimpleTreeModel SecurityManagementTabsNamesModel
        {
            get => securityManagementTabsNameModel;
            set => securityManagementTabsNameModel = value;
        }

        /// <summary>
        /// Throws InvalidCastException if the loaded root view is not a SecurityManagementView.
        /// </summary>
        public new SecurityManagementView View => (SecurityManagementView)base.View;
        #endregion

        /// <summary>
        /// Each CanShow check needs both the matching role right and that the data source reports
        /// no web interface for that section. A section that has a web interface stays hidden even
        /// when the user holds the right.
        /// </summary>
        private bool CanShowLicenses =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RightToManageViewLicenses) &&
            DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabLicenses) == false;

        private bool CanShowRepositories =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RightToManageViewRepositories) &&
            DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabRepositories) == false;

        private bool CanShowRolesAndUsers =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RightToManageViewRoleUsers) &&
            DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabRolesAndUsers) == false;

        private bool CanShowSecurityGroups =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RightToManageViewDatasourceSecurity) &&
            DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabSecurityGroups) == false;

        private bool CanShowUsers =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RightToManageViewUsers) &&
            DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.TabUsers) == false;

        private ISecurityManager SecurityManager
        {
            // On first read it caches DefaultManager. The setter can substitute another manager
            // before that.
            get => securityManager ?? (securityManager = Managers.SecurityManager.DefaultManager);
            set => securityManager = value;
        }

        /// <summary>
        /// Constructor for an existing native <see cref="BaseViewController"/> instance.
        /// This constructor is called when loading a XIB file.
        /// </summary>
        /// <param name="handle">Pointer to the unmanaged native implementation.</param>
        public SecurityManagementViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="BaseViewController"/> that provides full support for NSCoder decoding. This
        /// is were decoding begins when deserializing views in XIB files.
        /// </summary>
        /// <param name="coder">A NSCoder.</param>
        [Export("initWithCoder:")]
        public SecurityManagementViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Default constructor that forwards the calls to the <see cref="BaseViewController"/>, with the
        /// proper name and bundle of the interface definition file.
        /// </summary>
        public SecurityManagementViewController(SecurityManagementOpenMode initialSecurityManagementOpenMode) : base("SecurityManagementViewController", NSBundle.MainBundle)
        {
            // Read later in AwakeFromNib to choose the initially selected tab.
            securityManagementOpenMode = initialSecurityManagementOpenMode;
        }

        /// <summary>
        /// Called when the nib file associated with the current instance has been loaded.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            #region Init UI

            headerView.Title = Properties.UIResources.FrmSecurityManagement_WizardTitle;
            headerView.Image = ImageResources.RibbonSecurityGroupLarge;

            // With no dialog host the buttons are left alone. With one, OK is retitled as close
            // and Cancel is hidden, so OK becomes the only way out.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }
            #endregion
            #region Build tabs

            // The order of the Add calls below sets the order of the rows and tab items.
            List<TabPage<BaseSecurityManagementViewController>> tabList = new List<TabPage<BaseSecurityManagementViewController>>();

            if (CanShowUsers)
                tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.gbUsers, new SecurityManagementUsersTabViewController(this)));

            // The roles tab needs custom or Active Directory role support as well as the right.
            if (SecurityManager.IsCustomRoleSupported || SecurityManager.IsActiveDirectoryRoleSupported)
            {
                if (CanShowRolesAndUsers)
                    tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.gbUserGroups, new SecurityManagementRolesTabViewController(this)));
            }

            if (SecurityManager.IsRepositorySupported)
            {
                if (CanShowRepositories)
                    tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.gbRepositories, new SecurityManagementRepositoriesTabViewController(this)));
            }

            // The user-locked tab depends only on this data source type, with no rights check.
            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RemoteDesktopServicesManager)
            {
                tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.lblUserLocked, new SecurityManagementUserLockedTabViewController(this)));
            }

            if (SecurityManager.IsLicensesSupported)
            {
                if (CanShowLicenses)
                    tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.gbLicense, new SecurityManagementLicensesTabViewController(this)));
            }

            // The security groups tab needs both the right and legacy security.
            if (CanShowSecurityGroups)
            {
                if (SecurityManager.UseLegacySecurity)
                    tabList.Add(new TabPage<BaseSecurityManagementViewController>(Properties.UIResources.gbSecurityGroups, new SecurityManagementGroupsTabViewController(this)));
            }
            
            tabs = tabList.ToArray();

            #endregion
            #region UI

            var outlineViewDelegate = new OutlineViewDelegate();
            ovSecurityManagementTabsNames.Delegate = outlineViewDelegate;

            // Sizing starts from the view's own frame, so the preferred size never drops below it.
            var maxHeight = (nfloat)View.Frame.Height;
            var maxWidth = (nfloat)View.Frame.Width;

            var defaultRowIndex = 0;
            for (var index = 0; index < tabs.Length; index++)
            {
                var tab = tabs[index];
                // Adds one node per tab, labelled with the tab's title.
                var node = SecurityManagementTabsNamesModel.InsertObject(new TreeNode(tab.Label.ToNSString()));
                var security = new NSTabViewItem
                {
                    View = tab.ViewController.View
                };

                // For example, a 500×300 page asks for 649×340. Either value is kept only if it
                // exceeds the running maximum.
                var viewHeight = security.View.Frame.Height + 40;
                var viewWidth = security.View.Frame.Width + 149;

                if (maxHeight < viewHeight)
                    maxHeight = viewHeight;
                if (maxWidth < viewWidth)
                    maxWidth = viewWidth;

                tvSecurityManagementTabs.Add(security);

                // Matches the page's controller type against the open mode. A later match
                // overwrites an earlier one. When nothing matches, row 0 stays the default: for
                // instance when that mode's tab was not built, or for the user-locked tab, which
                // has no mode here.
                if (tab.ViewController is SecurityManagementUsersTabViewController && securityManagementOpenMode == SecurityManagementOpenMode.TabUsers
                    || (tab.ViewController is SecurityManagementGroupsTabViewController && securityManagementOpenMode == SecurityManagementOpenMode.TabSecurityGroups
                        || tab.ViewController is SecurityManagementRepositoriesTabViewController && securityManagementOpenMode == SecurityManagementOpenMode.TabRepositories
                        || tab.ViewController is SecurityManagementRolesTabViewController && securityManagementOpenMode == SecurityManagementOpenMode.TabRolesAndUsers
                        || tab.ViewController is SecurityManagementLicensesTabViewController && securityManagementOpenMode == SecurityManagementOpenMode.TabLicenses))
                {
                    defaultRowIndex = index;
                }

                // This runs on every pass, so after the loop it holds the maximum over all pages.
                // With no tabs it is never set.
                View.PreferredSize = new CoreGraphics.CGSize(maxWidth, maxHeight);
            }

            // Clears row 0, which may already be selected. Because the next call extends the
            // selection, this leaves only the chosen row selected; if the chosen row is 0, it is
            // selected again.
            ovSecurityManagementTabsNames.DeselectRow(0);
            ovSecurityManagementTabsNames.SelectRow(defaultRowIndex, true);

            // Seeds the index from the tree controller's current selection before observing
            // starts.
            CurrentTabIndex = tcSecurityManagementTabs.SelectionIndexPath.IndexAtPosition(0);

            // With the Initial option the handler also fires once at once, then again on every
            // selection change. This keeps CurrentTabIndex equal to the first index of the
            // selected path.
            ObservingHandler.StartObserving(tcSecurityManagementTabs, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, (keypath, ofObject, change) =>
            {
                CurrentTabIndex = tcSecurityManagementTabs.SelectionIndexPath.IndexAtPosition(0);
            });

            #endregion
        }

        /// <summary>
        /// Tells every built tab to reload its list, passing false to each.
        /// </summary>
        public void RefreshData()
        {
            foreach (var tab in tabs)
            {
                tab.ViewController.RefreshDataList(false);
            }
        }

        /// <summary>
        /// Only when the base release succeeds are the tab controllers released and the array
        /// dropped. Otherwise it returns false and leaves the tabs untouched.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            tabs?.ForEach(c => c.ViewController?.Release());
            tabs = null;

            return true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // AwakeFromNib inserts into this model, so the model has to exist by then.
            SecurityManagementTabsNamesModel = new SimpleTreeModel();
        }

        #region Delegates
        private class OutlineViewDelegate : NSOutlineViewDelegate
        {
            public OutlineViewDelegate()
            {
            }
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Every row gets a cell made from the same identifier. If no view is registered
                // under it, the cast yields null.
                return outlineView.MakeView("SecurityManagementNameViewCell", this) as NSTableCellView;
            }
        }
        #endregion
    }
}
