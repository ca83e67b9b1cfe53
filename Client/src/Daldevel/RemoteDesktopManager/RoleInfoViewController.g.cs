using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RoleInfoViewController")]
	public partial class RoleInfoViewController : BaseViewController
	{
		readonly ISecurityManager _securityManager;
		readonly NSDictionary[] _tabs;
		readonly List<Guid> _groupInfoGuids;

		RoleEntityModel _model;
		RepositoryEntity[] _repositories;
		CustomSecurityModel _customSecurityModel;
		bool _isNew;
		
		#region Constructors

		public RoleInfoViewController(IntPtr handle) : base(handle)
        {
			_tabs = new NSDictionary[] {
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPrivileges), new NSNumber(1) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPermissions), new NSNumber(2) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbRepositories), new NSNumber(3) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbSettings), new NSNumber(4) }, new NSString[] { new NSString("title"), new NSString("value") })
			};

            _groupInfoGuids = new List<Guid>();
        }

		[Export("initWithCoder:")]
		public RoleInfoViewController(NSCoder coder) : base(coder)
		{
			_tabs = new NSDictionary[] {
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbGeneral), new NSNumber(0) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPrivileges), new NSNumber(1) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbPermissions), new NSNumber(2) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbRepositories), new NSNumber(3) }, new NSString[] { new NSString("title"), new NSString("value") }),
				NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(UIResources.gbSettings), new NSNumber(4) }, new NSString[] { new NSString("title"), new NSString("value") })
			};

			_groupInfoGuids = new List<Guid>();
		}
		
		#endregion

		#region Properties

		[Export("customSecurityModel")]
		public CustomSecurityModel CustomSecurityModel
		{
			get { return _customSecurityModel; }
			set { _customSecurityModel = value; }
		}

		[Export("isNew")]
		public bool IsNew
		{
			get { return _isNew; }
			set { _isNew = value; }
		}

		[Export("model")]
		public RoleEntityModel Model {
			get { return _model; }
			set {
				WillChangeValue("model");
				_model = value;
				DidChangeValue("model");
			}
		}

		[Export("tabs")]
		public NSDictionary[] Tabs {
			get { return _tabs; }
		}

		public Guid[] UserGroupInfos
		{
			get
			{
				if (chkAdministrator.State == NSCellStateValue.On)
					return new Guid[0];

				var selected = acGroups.ArrangedObjects();
				if(selected != null && selected.Length > 0)
					return selected.Select(c => c as GroupInfoGrid).Where(i => i != null && (i.CanView || i.CanAdd || i.CanEdit || i.CanDelete)).Select(c => c.ID).ToArray();
				
				return new Guid[0];
			}
		}

		public new RoleInfoView View
		{
			get { return (RoleInfoView) base.View; }
		}

		private bool AllowAdd
		{
			get { return chkCanAdd.State == NSCellStateValue.On; }
		}

		private bool AllowDelete
		{
			get { return chkCanDelete.State == NSCellStateValue.On; }
		}

		private bool AllowEdit
		{
			get { return chkCanEdit.State == NSCellStateValue.On; }
		}

		private bool AllowExport
		{
			get { return chkCanExport.State == NSCellStateValue.On; }
		}

		private bool AllowImport
		{
			get { return chkCanImport.State == NSCellStateValue.On; }
		}

		private bool AllowViewDetails
		{
			get { return chkCanViewDetails.State == NSCellStateValue.On; }
		}

		private bool AllowViewGlobalLogs
		{
			get { return chkCanViewGlobalLogs.State == NSCellStateValue.On; }
		}

		private bool AllowViewInformation
		{
			get { return chkCanViewInformation.State == NSCellStateValue.On; }
		}

		private bool IsAdministrator
		{
			get { return chkAdministrator.State == NSCellStateValue.On; }
		}

		bool IsThirdPartyDataSource
		{
			get { return _securityManager.DataSourceType == DataSourceType.ThirdParty; }
		}
		
		#endregion

		#region Methods
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonRolesLarge;
			hvHeaderView.Title = UIResources.FrmRoleInfo_WizardTitle;
			
			if (IsThirdPartyDataSource)
			{
				gbRights.Hidden = true;
				gbGroups.SetFrameSize(new CGSize(gbGroups.Frame.Width, gbRights.Frame.Y - gbGroups.Frame.Y + gbRights.Frame.Height));
			}

			string predicate = string.Empty;
			_repositories = _securityManager.IsRepositorySupported ? _securityManager.GetAllRepositories().ToArray() : new RepositoryEntity[0];
			if (!_securityManager.IsRepositorySupported || _repositories == null || _repositories.Length < 1)
			{
				predicate += "(value != 3)";
			}

			if (!string.IsNullOrEmpty(predicate))
			{
				acTabs.FilterPredicate = NSPredicate.FromFormat(predicate);
			}
			
			FillData();
			FillRepositories();
			ManageAccess();
		}

		public override bool OnBeforeOKClick()
		{
			Model.UserSecurity.CanAdd = AllowAdd || IsAdministrator;
			Model.UserSecurity.CanDelete = AllowDelete || IsAdministrator;
			Model.UserSecurity.CanEdit = AllowEdit || IsAdministrator;
			CustomSecurityModel.CanExport = AllowExport || IsAdministrator;
			CustomSecurityModel.CanImport = AllowImport || IsAdministrator;
			CustomSecurityModel.CanViewGlobalLogs = AllowViewGlobalLogs || IsAdministrator;
			CustomSecurityModel.CanViewDetails = AllowViewDetails || IsAdministrator;
			CustomSecurityModel.CanViewInformations = AllowViewInformation || IsAdministrator;
			var denyAdd = AllowAdd || IsThirdPartyDataSource;
			var denyEdit = AllowEdit || IsThirdPartyDataSource;
			var denyDelete = AllowDelete || IsThirdPartyDataSource;
			CustomSecurityModel.DenyAdd = GetIdsToSave("DenyAdd", denyAdd);
			CustomSecurityModel.DenyEdit = GetIdsToSave("DenyEdit", denyEdit);
			CustomSecurityModel.DenyDelete = GetIdsToSave("DenyDelete", denyDelete);

			var repo = acRepositories.ArrangedObjects();
			if (repo != null)
				((UserEntity) Model.RoleEntity).UserSecurity.SaveRepositories(repo.Select(c => c as RepositoryWrapper).Where(c => c != null && c.IsAllowed).Select(c => c.Repository.Repository).ToArray());

			Model.UserSecurity.CustomSecurity = CustomSecurityModel.ToXml();
			return base.OnBeforeOKClick() && ValidateBeforeSave();
		}

		public override bool Release()
		{
			if (!base.Release())
				return false;

			Model = null;
			ReleaseDesignerOutlets();
			return true;
		}

		void FillData()
		{
			var groups = _securityManager.GetAllGroupInfos();
			if (groups == null)
				return;
			
			SecurityGroupManager.FillGroupInfoAttributes(groups, Model.UserSecurity.IsAdministrator, CustomSecurityModel.CustomSecurity, _groupInfoGuids, true, true, true);

			foreach (var current in groups)
			{
				var gig = new GroupInfoGrid
				{
					ID = current.ID,
					Name = current.Name,
					CanView = current.View,
					CanAdd = current.Add,
					CanEdit = current.Edit,
					CanDelete = current.Delete,
				};

				if (IsThirdPartyDataSource)
				{
					gig.CanAddEnabled = true;
					gig.CanEditEnabled = true;
					gig.CanDeleteEnabled = true;
				}
				else
				{
					gig.Bind(new NSString("canAddEnabled"), this, "administrator", ObjectHelper.NSDictionaryEmpty);
					gig.Bind(new NSString("canEditEnabled"), this, "administrator", ObjectHelper.NSDictionaryEmpty);
					gig.Bind(new NSString("canDeleteEnabled"), this, "administrator", ObjectHelper.NSDictionaryEmpty);
				}

				acGroups.AddObject(gig);
			}

			acGroups.SortDescriptors = new NSObject[] { new NSSortDescriptor("Name", true) };
		}

		private void CheckUncheckRepositories(bool value)
        {
			var repo = acRepositories.ArrangedObjects();
            if (repo != null)
            {
                if (repo.Length > 0)
                {
                    foreach (var temp in repo)
                    {
                        var node = temp as RepositoryWrapper;
                        if (node != null)
                        {
                            node.IsAllowed = value;
                        }
                    }
                }
            }
        }
		
		string[] GetIdsToSave(string key, bool notAdministrator)
		{
			List<string> ids = new List<string>();

			var selected = acGroups.ArrangedObjects();
			if (selected != null)
			{
				if (selected.Length > 0)
				{
					foreach (var current in selected)
					{
						GroupInfoGrid g = current as GroupInfoGrid;
						if (g != null)
						{
							if (key.Equals("DenyAdd"))
							{
								if (!g.CanAdd || !notAdministrator)
									ids.Add(g.ID.ToString());
							}
							if (key.Equals("DenyEdit"))
							{
								if (!g.CanEdit || !notAdministrator)
									ids.Add(g.ID.ToString());
							}
							if (key.Equals("DenyDelete"))
							{
								if (!g.CanDelete || !notAdministrator)
									ids.Add(g.ID.ToString());
							}
						}
					}
				}
			}
			
			return ids.ToArray();
		}

		void ManageAccess()
		{
			if (_securityManager == null)
				return;
			
			chkAdministrator.Hidden = _securityManager.IsCustomRoleSupported;

			chkCanDelete.Enabled = !IsAdministrator;
			chkCanEdit.Enabled = !IsAdministrator;
			chkCanAdd.Enabled = !IsAdministrator;
			chkCanImport.Enabled = !IsAdministrator;
			chkCanViewGlobalLogs.Enabled = !IsAdministrator;
			chkCanExport.Enabled = !IsAdministrator;
			chkCanViewDetails.Enabled = !IsAdministrator;
			chkCanViewInformation.Enabled = !IsAdministrator;
			
			chkDenyAddInRoot.Hidden = !(IsAdministrator || AllowAdd || AllowEdit) || ConnectionManager.DataSourceSettings.UseLegacySecurity == false;
			chkAllowDragAndDrop.Enabled = !IsAdministrator && AllowEdit;
		}

		private bool ValidateBeforeSave()
		{
			if (string.IsNullOrEmpty(Model.UserSecurity.Name))
			{
				Kernel.UIService.ShowValidationMessage(Properties.MsgResources.TheTemplateNameIsRequired);
				return false;
			}

			return true;
		}

		#endregion

		#region Outlets

		[Outlet]
		AppKit.NSArrayController acGroups { get; set; }

		[Outlet]
		AppKit.NSArrayController acRepositories { get; set; }

		[Outlet]
		AppKit.NSArrayController acTabs { get; set; }

		[Outlet]
		AppKit.NSButton chkAdministrator { get; set; }

		[Outlet]
		AppKit.NSButton chkAllowDragAndDrop { get; set; }

		[Outlet]
		AppKit.NSButton chkCanAdd { get; set; }

		[Outlet]
		AppKit.NSButton chkCanDelete { get; set; }

		[Outlet]
		AppKit.NSButton chkCanEdit { get; set; }

		[Outlet]
		AppKit.NSButton chkCanExport { get; set; }

		[Outlet]
		AppKit.NSButton chkCanImport { get; set; }

		[Outlet]
		AppKit.NSButton chkCanViewDetails { get; set; }

		[Outlet]
		AppKit.NSButton chkCanViewGlobalLogs { get; set; }

		[Outlet]
		AppKit.NSButton chkCanViewInformation { get; set; }

		[Outlet]
		AppKit.NSButton chkDenyAddInRoot { get; set; }

		[Outlet]
		AppKit.NSBox gbGroups { get; set; }

		[Outlet]
		AppKit.NSBox gbRights { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Action("butSelectAllRepositoriesClick:")]
		void ButSelectAllRepositoriesClick(Foundation.NSObject sender)
		{
			CheckUncheckRepositories(true);
		}

		[Action("butUnselectAllRepositoriesClick:")]
		void ButUnselectAllRepositoriesClick(Foundation.NSObject sender)
		{
			CheckUncheckRepositories(false);
		}
		
		[Action("chkAdministrator_CheckedChanged:")]
		void chkAdministratorCheckedChanged(Foundation.NSObject sender)
		{
			ManageAccess();
		}

		[Action("chkCanAdd_CheckedChanged:")]
		void chkCanAddCheckedChanged(Foundation.NSObject sender)
		{
			ManageAccess();
		}

		[Action("chkCanDelete_CheckedChanged:")]
		void chkCanDeleteCheckedChanged(Foundation.NSObject sender)
		{
			ManageAccess();
		}

		[Action("chkCanEdit_CheckedChanged:")]
		void chkCanEditCheckedChanged(Foundation.NSObject sender)
		{
			ManageAccess();
		}

		void ReleaseDesignerOutlets()
		{
			if (acGroups != null) {
				acGroups.Dispose ();
				acGroups = null;
			}

			if (acRepositories != null) {
				acRepositories.Dispose ();
				acRepositories = null;
			}

			if (acTabs != null) {
				acTabs.Dispose ();
				acTabs = null;
			}

			if (chkAdministrator != null) {
				chkAdministrator.Dispose ();
				chkAdministrator = null;
			}

			if (chkAllowDragAndDrop != null) {
				chkAllowDragAndDrop.Dispose ();
				chkAllowDragAndDrop = null;
			}

			if (chkCanAdd != null) {
				chkCanAdd.Dispose ();
				chkCanAdd = null;
			}

			if (chkCanDelete != null) {
				chkCanDelete.Dispose ();
				chkCanDelete = null;
			}

			if (chkCanEdit != null) {
				chkCanEdit.Dispose ();
				chkCanEdit = null;
			}

			if (chkCanExport != null) {
				chkCanExport.Dispose ();
				chkCanExport = null;
			}

			if (chkCanImport != null) {
				chkCanImport.Dispose ();
				chkCanImport = null;
			}

			if (chkCanViewDetails != null) {
				chkCanViewDetails.Dispose ();
				chkCanViewDetails = null;
			}

			if (chkCanViewGlobalLogs != null) {
				chkCanViewGlobalLogs.Dispose ();
				chkCanViewGlobalLogs = null;
			}

			if (chkCanViewInformation != null) {
				chkCanViewInformation.Dispose ();
				chkCanViewInformation = null;
			}

			if (chkDenyAddInRoot != null) {
				chkDenyAddInRoot.Dispose ();
				chkDenyAddInRoot = null;
			}

			if (gbGroups != null) {
				gbGroups.Dispose ();
				gbGroups = null;
			}

			if (gbRights != null) {
				gbRights.Dispose ();
				gbRights = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
		#endregion
	}
}
