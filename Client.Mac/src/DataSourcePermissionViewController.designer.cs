using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Client;
using Core.Utilities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using static Client.SourceListView;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourcePermissionViewController")]
	public class DataSourcePermissionViewController : BaseViewController
	{
		#region Fields

		private readonly ISecurityManager _manager;
		private DataSourceSettings _originalDataSourceSetting;
		private BaseConnectionDataSource _baseConnectionDataSource;
		private readonly Dictionary<string, Dictionary<string, NSTabViewItem>> _dataSourceSettingsNames = new Dictionary<string, Dictionary<string, NSTabViewItem>>();
		private readonly List<PermissionEditorView> _permissionEditorViews = new List<PermissionEditorView>();

		#endregion

		#region Properties

		public new DataSourcePermissionView View => (DataSourcePermissionView) base.View;

		#endregion
		
		#region Constructors

		public DataSourcePermissionViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourcePermissionViewController (NSCoder coder) : base (coder)
		{
		}

		public DataSourcePermissionViewController (BaseConnectionDataSource dataSource) : base ("Views/DataSource/DataSourcePermissionViewController", NSBundle.MainBundle)
		{
			_baseConnectionDataSource = dataSource;
			_manager = SecurityManager.DefaultManager;
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.Title = Properties.UIResources.lblDataSourcePermissions;
			hvHeader.Image = ImageResources.DashboardDataSourcePermissionsLarge;

			_originalDataSourceSetting = _baseConnectionDataSource.GetDataSourceSettings ().Clone ();
			InitializeSideListHeaders ();

			tabsview.BorderType = NSTabViewBorderType.None;
			InitializeCategoriesPermissions ();
			slPermissionCategories.OnSelectionChanged += OnCategoriesSelectionChanged;
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeader { get; set; }

		[Outlet]
		private NSTabViewItem itemAdministration { get; set; }

		[Outlet]
		private NSTabViewItem itemEntries { get; set; }

		[Outlet]
		private NSTabViewItem itemMiscellaneous { get; set; }

		[Outlet]
		private NSTabViewItem itemTemplate { get; set; }

		[Outlet]
		private NSTabViewItem itemTools { get; set; }

		[Outlet]
		private PermissionEditorView peActivityLogs { get; set; }

		[Outlet]
		private PermissionEditorView peAddInRoot { get; set; }

		[Outlet]
		private PermissionEditorView peBuiltIn { get; set; }

		[Outlet]
		private PermissionEditorView peConsoleManagement { get; set; }

		[Outlet]
		private PermissionEditorView peDataSourceSetings { get; set; }

		[Outlet]
		private PermissionEditorView peExport { get; set; }

		[Outlet]
		private PermissionEditorView peFlagAsClosed { get; set; }

		[Outlet]
		private PermissionEditorView peForceCheckIn { get; set; }

		[Outlet]
		private PermissionEditorView peImport { get; set; }

		[Outlet]
		private PermissionEditorView peLicenses { get; set; }

		[Outlet]
		private PermissionEditorView peMacroScriptTool { get; set; }

		[Outlet]
		private PermissionEditorView pePasswordTemplate { get; set; }

		[Outlet]
		private PermissionEditorView peRemoteTools { get; set; }

		[Outlet]
		private PermissionEditorView peReports { get; set; }

		[Outlet]
		private PermissionEditorView peRole { get; set; }

		[Outlet]
		private PermissionEditorView peRootProperties { get; set; }

		[Outlet]
		private PermissionEditorView peTemplate { get; set; }

		[Outlet]
		private PermissionEditorView peUser { get; set; }

		[Outlet]
		private PermissionEditorView peUserGroups { get; set; }

		[Outlet]
		private PermissionEditorView peVault { get; set; }

		[Outlet]
		private PermissionEditorView peViewAdminLogs { get; set; }

		[Outlet]
		private PermissionEditorView peViewDeleted { get; set; }

		[Outlet]
		private PermissionEditorView peWebManagement { get; set; }

		[Outlet]
		private SourceListView slPermissionCategories { get; set; }

		[Outlet]
		private NSTabView tabsview { get; set; }

		#endregion

		#region BaseViewController

		/// <summary>
		/// Method called first when the user press the "OK" button. This method check the value in the vue 
		/// to make sure the values are correct before closing the window.
		/// </summary>
		public override bool OnBeforeOKClick ()
		{
			foreach (var peditor in _permissionEditorViews)
			{
				if (!peditor.CanSaveFromControls ())
					return false;
			}

			SaveSettings ();
			return true;
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// Method that initialize the side list which is the categories on the left of the screen.
		/// </summary>
		private void InitializeSideListHeaders ()
		{
			FillDictionaries ();

			int item = 0;
		
			var headers = new List<HeaderListItem> ();

			foreach (var header in _dataSourceSettingsNames)
			{
				var listItems = new List<StandardListItem> ();

				foreach (var listItem in header.Value)
				{
					listItems.Add (new StandardListItem (listItem.Key, null, null) {Tag = item++});
				}
			
				headers.Add (new HeaderListItem (header.Key, listItems.ToArray ()));
			}

			slPermissionCategories.LoadItems (headers.ToArray ());
		}

		/// <summary>
		/// Helper Method which prepare the dictionary used by the side category.
		/// </summary>
		private void FillDictionaries ()
		{
			var tabVault = tabsview.Items;

			Dictionary<string, NSTabViewItem> vaultItems = new Dictionary<string, NSTabViewItem>
			{
				{Properties.UIResources.gbEntries, itemEntries},
				{Properties.UIResources.gbMiscellaneous, itemMiscellaneous},
				{Properties.UIResources.gbTools, itemTools},
				{Properties.UIResources.gbTemplates, itemTemplate}
			};

			_dataSourceSettingsNames.Add (Properties.UIResources.gbVault, vaultItems);
			Dictionary<string, NSTabViewItem> managementItems = new Dictionary<string, NSTabViewItem>
			{
				{Properties.UIResources.lblAdministration, itemAdministration}
			};

			_dataSourceSettingsNames.Add (Properties.UIResources.gbManagement, managementItems);
		}

		/// <summary>
		/// Method that initialize data for the PermissionEditor controls.
		/// This method assigns each PermissionEditor a IPermissionProvider which is an instance containing the permissions
		/// data.
		/// </summary>
		private void InitializeCategoriesPermissions ()
		{
			var permissionProvider = DataSourceManager.DataSource.GetPermissionsProvider ();
			
			LoadEditorView (peImport, SecurityRoleDataSourceRight.Import, permissionProvider);
			LoadEditorView (peExport, SecurityRoleDataSourceRight.Export, permissionProvider);
			LoadEditorView (peAddInRoot, SecurityRoleDataSourceRight.AddInRootContainer, permissionProvider);
			LoadEditorView (peRootProperties, SecurityRoleDataSourceRight.RootContainerProperties, permissionProvider);
			LoadEditorView (peActivityLogs, SecurityRoleDataSourceRight.LogActivity, permissionProvider);
			LoadEditorView (peReports, SecurityRoleDataSourceRight.SecurityReports, permissionProvider);
			LoadEditorView (peViewDeleted, SecurityRoleDataSourceRight.ViewHiddenAndDeletedEntries, permissionProvider);
			LoadEditorView (peViewAdminLogs, SecurityRoleDataSourceRight.ViewAdministratorLogs, permissionProvider);
			LoadEditorView (peForceCheckIn, SecurityRoleDataSourceRight.ForceCheckIn, permissionProvider);	
			LoadEditorView (peFlagAsClosed, SecurityRoleDataSourceRight.ToggleConnectionStates, permissionProvider);
			LoadEditorView (peConsoleManagement, SecurityRoleDataSourceRight.ConsoleManagement, permissionProvider);
			LoadEditorView (peMacroScriptTool, SecurityRoleDataSourceRight.ToolsMacroScript, permissionProvider);
			LoadEditorView (peBuiltIn, SecurityRoleDataSourceRight.ToolsBuiltIn, permissionProvider);
			LoadEditorView (peWebManagement, SecurityRoleDataSourceRight.WebTools, permissionProvider);
			LoadEditorView (peRemoteTools, SecurityRoleDataSourceRight.ToolsDirectlyStartable, permissionProvider);		
			LoadEditorView (peTemplate, SecurityRoleDataSourceRight.TemplatesMacro, permissionProvider);
			LoadEditorView (pePasswordTemplate, SecurityRoleDataSourceRight.TemplatesPassword, permissionProvider);	
			LoadEditorView (peUser, SecurityRoleDataSourceRight.Users, permissionProvider);
			LoadEditorView (peRole, SecurityRoleDataSourceRight.Roles, permissionProvider);
			LoadEditorView (peVault, SecurityRoleDataSourceRight.Vaults, permissionProvider);
			LoadEditorView (peDataSourceSetings, SecurityRoleDataSourceRight.DataSourceSettings, permissionProvider);
			LoadEditorView (peUserGroups, SecurityRoleDataSourceRight.UserGroupsOrTeams, permissionProvider);
			LoadEditorView (peLicenses, SecurityRoleDataSourceRight.Licenses, permissionProvider);
		}

		/// <summary>
		/// Helper method that sets up a permissionEditor with a given permission provider.
		/// This method also add the permissionEditor to the list of it.
		/// </summary>
		private void LoadEditorView (PermissionEditorView permissionEditor, SecurityRoleDataSourceRight right, IPermissionsProvider provider)
		{
			permissionEditor.DataSourceRight = right;
			permissionEditor.Manager = _manager;
			permissionEditor.LoadDataSourcePermission (provider);
			_permissionEditorViews.Add (permissionEditor);
		}

		/// <summary>
		/// Method called when a category is selected.
		/// This method change the view when the user select a new category. Because categories are defined using
		/// TabViews this method simply change index to show the new selected TabViewItem.
		/// </summary>
		void OnCategoriesSelectionChanged(StandardListItem selectedItem)
		{
			if(selectedItem == null)
				return;
			
			var idx = (nint)(int)selectedItem.Tag;
			tabsview.SelectAt (idx);

		}

		/// <summary>
		/// Handles saving settings values from the view.
		/// </summary>
		private void SaveSettings ()
		{
			var provider = DataSourceManager.DataSource.GetPermissionsProvider ();
			
			foreach (var peditor in _permissionEditorViews)
			{
				peditor.SavePermission (provider);
			}
			
			_baseConnectionDataSource.SavePermissions (provider);
		}

		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (itemAdministration != null) {
				itemAdministration.Dispose ();
				itemAdministration = null;
			}

			if (itemTemplate != null) {
				itemTemplate.Dispose ();
				itemTemplate = null;
			}

			if (itemEntries != null) {
				itemEntries.Dispose ();
				itemEntries = null;
			}

			if (itemMiscellaneous != null) {
				itemMiscellaneous.Dispose ();
				itemMiscellaneous = null;
			}

			if (itemTools != null) {
				itemTools.Dispose ();
				itemTools = null;
			}

			if (peActivityLogs != null) {
				peActivityLogs.Dispose ();
				peActivityLogs = null;
			}

			if (peAddInRoot != null) {
				peAddInRoot.Dispose ();
				peAddInRoot = null;
			}

			if (peBuiltIn != null) {
				peBuiltIn.Dispose ();
				peBuiltIn = null;
			}

			if (peConsoleManagement != null) {
				peConsoleManagement.Dispose ();
				peConsoleManagement = null;
			}

			if (peFlagAsClosed != null) {
				peFlagAsClosed.Dispose ();
				peFlagAsClosed = null;
			}

			if (peDataSourceSetings != null) {
				peDataSourceSetings.Dispose ();
				peDataSourceSetings = null;
			}

			if (peExport != null) {
				peExport.Dispose ();
				peExport = null;
			}

			if (peForceCheckIn != null) {
				peForceCheckIn.Dispose ();
				peForceCheckIn = null;
			}

			if (peImport != null) {
				peImport.Dispose ();
				peImport = null;
			}

			if (peMacroScriptTool != null) {
				peMacroScriptTool.Dispose ();
				peMacroScriptTool = null;
			}

			if (pePasswordTemplate != null) {
				pePasswordTemplate.Dispose ();
				pePasswordTemplate = null;
			}

			if (peRemoteTools != null) {
				peRemoteTools.Dispose ();
				peRemoteTools = null;
			}

			if (peUserGroups != null) {
				peUserGroups.Dispose ();
				peUserGroups = null;
			}

			if (peLicenses != null) {
				peLicenses.Dispose ();
				peLicenses = null;
			}

			if (peReports != null) {
				peReports.Dispose ();
				peReports = null;
			}

			if (peRole != null) {
				peRole.Dispose ();
				peRole = null;
			}

			if (peRootProperties != null) {
				peRootProperties.Dispose ();
				peRootProperties = null;
			}

			if (peTemplate != null) {
				peTemplate.Dispose ();
				peTemplate = null;
			}

			if (peUser != null) {
				peUser.Dispose ();
				peUser = null;
			}

			if (peVault != null) {
				peVault.Dispose ();
				peVault = null;
			}

			if (peViewAdminLogs != null) {
				peViewAdminLogs.Dispose ();
				peViewAdminLogs = null;
			}

			if (peViewDeleted != null) {
				peViewDeleted.Dispose ();
				peViewDeleted = null;
			}

			if (peWebManagement != null) {
				peWebManagement.Dispose ();
				peWebManagement = null;
			}

			if (slPermissionCategories != null) {
				slPermissionCategories.Dispose ();
				slPermissionCategories = null;
			}

			if (tabsview != null) {
				tabsview.Dispose ();
				tabsview = null;
			}
		}

		#endregion
		#region Nested Types
		
		private class TreeNode : NSObject
		{
			private readonly NSMutableArray _children = new NSMutableArray ();
			private readonly bool _isLeaf;
			private readonly string _name;
			private readonly int _tag;

			public TreeNode (string name, int tag)
			{
				_name = name;
				_tag = tag;
				_isLeaf = true;
			}

			public TreeNode (string name, int tag, NSMutableArray children)
			{
				_name = name;
				_tag = tag;
				_children = children;
				_isLeaf = false;
			}

			[Export ("children")]
			public NSArray Children => _children;

			[Export ("childrenCount")]
			public nuint ChildrenCount => _children.Count;

			[Export ("leaf")]
			public bool Leaf => _isLeaf;

			[Export ("name")]
			public string Name => _name;

			public int Tag => _tag;
		}

		#endregion
	}
}
