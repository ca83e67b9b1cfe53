/*
 * Edits one role's rights in a Cocoa sheet. AwakeFromNib loads the role's groups and repositories
 * from the security manager into array controllers, filters the tab list and sets up the
 * checkboxes. The checkbox actions call UpdateRights, which enables or hides the controls that
 * depend on them. OnBeforeOKClick copies the checkbox states, the per-group deny lists and the
 * allowed repositories back into Model and CustomSecurityModel, then stores the latter as XML. The
 * code reads securityManager, Model and CustomSecurityModel while the view loads, so all three
 * must be set before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager {
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so the nib can create it
	/// and connect its outlets and actions.
	/// </summary>
	[Register("RoleInfoViewController")]
	public class RoleInfoViewController : BaseViewController {
        

        /// <summary>
        /// Only the model constructor assigns this field. UpdateRights returns early when it is
        /// null.
        /// </summary>
        private readonly ISecurityManager securityManager;
		/// <summary>
		/// Holds the IDs of the groups this role belongs to. InitializeGroups fills it and passes
		/// it to SecurityGroupManager.
		/// </summary>
		private readonly List<Guid> cbUserGroupsIDs;
		/// <summary>
		/// Holds the five tab descriptors. Their "tag" values, 0 to 4, are what the "tag &lt; 3"
		/// filter in AwakeFromNib compares against.
		/// </summary>
		private readonly NSDictionary[] tabs;

        /// <summary>
        /// Exported for key-value coding. The caller must assign it before the view loads, because
        /// InitializeGroups and InitializeRepositories read it.
        /// </summary>
        [Export("customSecurityModel")]
        public CustomSecurityModel CustomSecurityModel { get; set; }

		/// <summary>
		/// Used when the native side creates the object from a handle. It builds the tab table and
		/// an empty group ID list but sets no security manager or model.
		/// </summary>
		public RoleInfoViewController (IntPtr handle) : base (handle) {
		    
            // The tag matches the tab's position. Reordering the tabs or changing a tag changes
            // which tabs the filter in AwakeFromNib hides.
            tabs = new NSDictionary[] {
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPrivileges), new NSNumber(1)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPermissions), new NSNumber(2)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbRepositories), new NSNumber(3)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbSettings), new NSNumber(4)}, new NSString[] {new NSString("title"), new NSString("tag")})
			};

			this.cbUserGroupsIDs = new List<Guid>();
		}
		
		// Called when created from unmanaged code
        [Export("initWithCoder:")]
        public RoleInfoViewController (NSCoder coder) : base (coder) {
		    
            tabs = new NSDictionary[] {
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPrivileges), new NSNumber(1)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPermissions), new NSNumber(2)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbRepositories), new NSNumber(3)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbSettings), new NSNumber(4)}, new NSString[] {new NSString("title"), new NSString("tag")})
			};

			this.cbUserGroupsIDs = new List<Guid>();
		}

		/// <summary>
		/// The role editor over a role's model, for the given security manager; isNew tells an added role from an
		/// edited one. The tab table is the one the other constructors build.
		/// </summary>
		public RoleInfoViewController (RoleEntityModel model, ISecurityManager securityManager, bool isNew) : base ("RoleInfoViewController", NSBundle.MainBundle) {
			tabs = new NSDictionary[] {
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbGeneral), new NSNumber(0)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPrivileges), new NSNumber(1)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbPermissions), new NSNumber(2)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbRepositories), new NSNumber(3)}, new NSString[] {new NSString("title"), new NSString("tag")}),
				NSDictionary.FromObjectsAndKeys (new NSObject[]{new NSString(UIResources.gbSettings), new NSNumber(4)}, new NSString[] {new NSString("title"), new NSString("tag")})
			};

			this.cbUserGroupsIDs = new List<Guid>();
			// Every later step that reads rights or repositories goes through this manager.
			this.securityManager = securityManager;
			this.model = model;
			this.IsNew = isNew;
		}

		/// <summary>
		/// These outlets are connected when the nib loads, and ReleaseDesignerOutlets disposes of
		/// them.
		/// </summary>
		[Outlet]private NSArrayController acGroups { get; set; }
		[Outlet]private NSArrayController acRepositories { get; set; }
		[Outlet]private NSArrayController acTabs { get; set; }
		[Outlet]private NSButton chkAdministrator { get; set; }
		[Outlet]private NSButton chkAllowDragAndDrop { get; set; }
		[Outlet]private NSButton chkCanAdd { get; set; }
		[Outlet]private NSButton chkCanDelete { get; set; }
		[Outlet]private NSButton chkCanEdit { get; set; }
		[Outlet]private NSButton chkCanExport { get; set; }
		[Outlet]private NSButton chkCanImport { get; set; }
		[Outlet]private NSButton chkCanViewDetails { get; set; }
		[Outlet]private NSButton chkCanViewGlobalLogs { get; set; }
		[Outlet]private NSButton chkCanViewInformation { get; set; }
		[Outlet]private NSButton chkDenyAddInRoot { get; set; }
		[Outlet]private NSBox gbGroups { get; set; }
		[Outlet]private NSBox gbRights { get; set; }
		[Outlet]private HeaderView hvHeaderView { get; set; }

		[Export("isNew")]
        public bool IsNew { get; set; }

		/// <summary>
		/// Returns the same array on every call, so the bound controller always sees the five
		/// entries built in the constructor.
		/// </summary>
		[Export("tabs")]
        public NSDictionary[] Tabs => this.tabs;

        [Export("model")]
        public RoleEntityModel Model {
            get { return this.model; }
            // The manual WillChangeValue and DidChangeValue calls send KVO notifications for
            // "model", so bindings refresh. Release relies on this when it sets the model to null.
            set {
                this.WillChangeValue("model");
                this.model = value;
                this.DidChangeValue("model");
            }
        }

        /// <summary>
        /// Returns the IDs of group rows that grant at least one right. For example, row A with
        /// only CanView and row B with no rights give [A.ID]. An administrator role gets an empty
        /// array.
        /// </summary>
        public Guid[] UserGroupInfos {
            get {
                if (this.IsAdministrator) {
                    return new Guid[0];
                }

                // ArrangedObjects returns the rows after the controller's filter and sort, not its
                // full content.
                var selection = this.acGroups.ArrangedObjects();

                if (selection != null && selection.Length > 0) {
                    return selection.Select(x => (x as GroupInfoGrid)).Where(x => x != null && (x.CanView || x.CanAdd || x.CanEdit || x.CanDelete)).Select(x => x.ID).ToArray();
                }

                return new Guid[0];

            }
        }

        /// <summary>
        /// Hides the base View property and casts it to RoleInfoView. The cast throws if the loaded
        /// view is of another type.
        /// </summary>
        public new RoleInfoView View {
            get { return (RoleInfoView) base.View; }
        }

        /// <summary>
        /// Filled in AwakeFromNib: an empty array when repositories are not supported, otherwise
        /// every repository from the manager.
        /// </summary>
        private RepositoryEntity[] repositoryEntitys;
        private RoleEntityModel model;

        /// <summary>
        /// These properties read the checkbox state each time they are called, so their values
        /// follow the current UI and not the stored model.
        /// </summary>
        private bool CanAdd => this.chkCanAdd.State == NSCellStateValue.On;
		private bool CanDelete => this.chkCanDelete.State == NSCellStateValue.On;
		private bool CanEdit => this.chkCanEdit.State == NSCellStateValue.On;
		private bool CanExport => this.chkCanExport.State == NSCellStateValue.On;
		private bool CanImport => this.chkCanImport.State == NSCellStateValue.On;
		private bool CanViewDetails => this.chkCanViewDetails.State == NSCellStateValue.On;
		private bool CanViewGlobalLogs => this.chkCanViewGlobalLogs.State == NSCellStateValue.On;
		private bool CanViewInformation => this.chkCanViewInformation.State == NSCellStateValue.On;
		private bool IsAdministrator => this.chkAdministrator.State == NSCellStateValue.On;
		/// <summary>
		/// True for an offline data source. In that case AwakeFromNib hides the rights box and
		/// OnBeforeOKClick grants add, edit and delete access to the deny-list logic.
		/// </summary>
		private bool IsNewUserSecurity => this.securityManager.DataSourceType == DataSourceType.Offline;
        #region BaseViewController methods

        /// <summary>
        /// Marks every row the repositories controller shows as allowed.
        /// </summary>
        [Action("butSelectAllRepositoriesClick:")]
        private void ButSelectAllRepositoriesClick(NSObject sender)
		{
			this.SelectAllRepositories(true);
		}

        [Action("butUnselectAllRepositoriesClick:")]
        private void ButUnselectAllRepositoriesClick(NSObject sender)
		{
			this.SelectAllRepositories(false);
		}

        /// <summary>
        /// Each of these checkbox actions re-runs UpdateRights, so dependent controls follow the
        /// new state at once.
        /// </summary>
        [Action("chkAdministrator_CheckedChanged:")]
        private void ChkAdministratorCheckedChanged(NSObject sender)
		{
			this.UpdateRights();
		}

        [Action("chkCanAdd_CheckedChanged:")]
        private void ChkCanAddCheckedChanged(NSObject sender)
		{
			this.UpdateRights();
		}

        [Action("chkCanDelete_CheckedChanged:")]
        private void ChkCanDeleteCheckedChanged(NSObject sender)
		{
			this.UpdateRights();
		}

        [Action("chkCanEdit_CheckedChanged:")]
        private void ChkCanEditCheckedChanged(NSObject sender)
		{
			this.UpdateRights();
		}

        /// <summary>
        /// Each outlet is disposed of and set to null. The null checks make a second call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets () {
			if (this.acGroups != null) {
				this.acGroups.Dispose ();
				this.acGroups = null;
			}

			if (this.acRepositories != null) {
				this.acRepositories.Dispose ();
				this.acRepositories = null;
			}

			if (this.acTabs != null) {
				this.acTabs.Dispose ();
				this.acTabs = null;
			}

			if (this.chkAdministrator != null) {
				this.chkAdministrator.Dispose ();
				this.chkAdministrator = null;
			}

			if (this.chkAllowDragAndDrop != null) {
				this.chkAllowDragAndDrop.Dispose ();
				this.chkAllowDragAndDrop = null;
			}

			if (this.chkCanAdd != null) {
				this.chkCanAdd.Dispose ();
				this.chkCanAdd = null;
			}

			if (this.chkCanDelete != null) {
				this.chkCanDelete.Dispose ();
				this.chkCanDelete = null;
			}

			if (this.chkCanEdit != null) {
				this.chkCanEdit.Dispose ();
				this.chkCanEdit = null;
			}

			if (this.chkCanExport != null) {
				this.chkCanExport.Dispose ();
				this.chkCanExport = null;
			}

			if (this.chkCanImport != null) {
				this.chkCanImport.Dispose ();
				this.chkCanImport = null;
			}

			if (this.chkCanViewDetails != null) {
				this.chkCanViewDetails.Dispose ();
				this.chkCanViewDetails = null;
			}

			if (this.chkCanViewGlobalLogs != null) {
				this.chkCanViewGlobalLogs.Dispose ();
				this.chkCanViewGlobalLogs = null;
			}

			if (this.chkCanViewInformation != null) {
				this.chkCanViewInformation.Dispose ();
				this.chkCanViewInformation = null;
			}

			if (this.chkDenyAddInRoot != null) {
				this.chkDenyAddInRoot.Dispose ();
				this.chkDenyAddInRoot = null;
			}

			if (this.gbGroups != null) {
				this.gbGroups.Dispose ();
				this.gbGroups = null;
			}

			if (this.gbRights != null) {
				this.gbRights.Dispose ();
				this.gbRights = null;
			}

			if (this.hvHeaderView != null) {
				this.hvHeaderView.Dispose ();
				this.hvHeaderView = null;
			}
		}

        public override void AwakeFromNib () {
			base.AwakeFromNib();

			this.hvHeaderView.Image = ImageResources.RibbonRolesLarge;
			this.hvHeaderView.Title = UIResources.FrmRoleInfo_WizardTitle;

			// In unflipped coordinates, this height stretches the groups box from its own bottom
			// to the top of the hidden rights box. For example, groups.Y = 20, rights.Y = 200 and
			// rights.Height = 100 give a height of 280, so the top edge sits at 300.
			if (this.IsNewUserSecurity) {
				this.gbRights.Hidden = true;
				this.gbGroups.SetFrameSize (new CGSize (this.gbGroups.Frame.Width, (this.gbRights.Frame.Y - this.gbGroups.Frame.Y) + this.gbRights.Frame.Height));
			}

			string filterString = String.Empty;

			if (!this.securityManager.IsRepositorySupported)
			{
				repositoryEntitys = new RepositoryEntity[0];
			}
			else
			{
				repositoryEntitys = this.securityManager.GetAllRepositories().ToArray();
			}

			// With no repository support or no repositories, the filter keeps tags 0 to 2 and
			// drops the Repositories and Settings tabs.
			if (!this.securityManager.IsRepositorySupported || this.repositoryEntitys == null || this.repositoryEntitys.Length < 1) {
				filterString += "tag < 3";
			}

			// The predicate is set only when a filter was built, so otherwise all five tabs stay
			// visible.
			if (!String.IsNullOrEmpty (filterString)) {
				this.acTabs.FilterPredicate = NSPredicate.FromFormat (filterString);
			}

			// InitializeRepositories needs repositoryEntitys, which is set above. UpdateRights
			// then runs last, after both lists are filled.
			this.InitializeGroups();
			this.InitializeRepositories ();
			this.UpdateRights ();
		}

        public override bool OnBeforeOKClick () {
			// The ternary gives the same result as the || on the lines below: the administrator
			// flag turns every right on.
			this.Model.UserSecurity.CanAdd = this.CanAdd ? true : this.IsAdministrator;
			this.Model.UserSecurity.CanDelete = this.CanDelete || this.IsAdministrator;
			this.Model.UserSecurity.CanEdit = this.CanEdit || this.IsAdministrator;
			this.CustomSecurityModel.CanExport = this.CanExport || this.IsAdministrator;
			this.CustomSecurityModel.CanImport = this.CanImport || this.IsAdministrator;
			this.CustomSecurityModel.CanViewGlobalLogs = this.CanViewGlobalLogs || this.IsAdministrator;
			this.CustomSecurityModel.CanViewDetails = this.CanViewDetails || this.IsAdministrator;
			this.CustomSecurityModel.CanViewInformations = this.CanViewInformation || this.IsAdministrator;

			// In offline mode access counts as granted, so the deny lists depend only on each
			// group's own flag.
			var addAccessWithSecurity = (this.CanAdd || this.IsNewUserSecurity);
			var editAccessWithSecurity = (this.CanEdit || this.IsNewUserSecurity);
			var deleteAccessWithSecurity = (this.CanDelete || this.IsNewUserSecurity);

			// Each list gets the IDs of groups that lose that right. For example, if CanAdd is off
			// online, every group ID is denied for add.
			this.CustomSecurityModel.DenyAdd = this.GetDenyGroupIds ("add", addAccessWithSecurity);
			this.CustomSecurityModel.DenyEdit = this.GetDenyGroupIds ("edit", editAccessWithSecurity);
			this.CustomSecurityModel.DenyDelete = this.GetDenyGroupIds ("delete", deleteAccessWithSecurity);

			// Only rows whose IsAllowed is true are saved, and the role entity is cast to
			// UserEntity to reach SaveRepositories.
			var repositories = this.acRepositories.ArrangedObjects ();

			if (repositories != null) {
                ((UserEntity)this.Model.RoleEntity).UserSecurity.SaveRepositories(repositories.Select(x => (x as RepositoryWrapper)).Where(x=>x!=null && x.IsAllowed).Select(x => x.Repository.Repository).ToArray());
			}

			// This must come after every CustomSecurityModel field above is set, because the XML
			// is taken from the model's state at this point.
			this.Model.UserSecurity.CustomSecurity = this.CustomSecurityModel.ToXml();

			// Model and CustomSecurityModel are already written before this check runs.
			// ValidateData is skipped when the base check fails.
			return base.OnBeforeOKClick () && this.ValidateData ();
		}

		/// <summary>
		/// Clears the model and the outlets only when the base class agrees to release.
		/// </summary>
		public override bool Release () {
			if (!base.Release ()) {
				return false;
			}

			this.Model = null;
			this.ReleaseDesignerOutlets ();
			return true;
		}

		#endregion
		private void InitializeRepositories()
		{
			// Defaults apply only when the role has no stored custom security. Export and import
			// then follow the add and administrator checkboxes, and the view rights and drag and
			// drop start enabled.
			if (String.IsNullOrEmpty(this.Model.UserSecurity.CustomSecurity))
			{
				CustomSecurityModel.CanExport = this.CanAdd || this.IsAdministrator;
				CustomSecurityModel.CanImport = this.CanAdd || this.IsAdministrator;
				CustomSecurityModel.CanViewDetails = true;
				CustomSecurityModel.CanViewGlobalLogs = true;
				CustomSecurityModel.CanViewInformations = true;

				// Takes the available offline mode whose Value is 3, or null if there is none.
				CustomSecurityModel.OfflineModeValue = this.CustomSecurityModel.AvailableOfflineModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == 3);
				CustomSecurityModel.AllowDragAndDrop = true;
			}

			// For an administrator every right checkbox is turned on, so the UI matches what
			// OnBeforeOKClick will save.
			if (this.IsAdministrator)
			{

				chkCanAdd.State = NSCellStateValue.On;
				chkCanDelete.State = NSCellStateValue.On;
				chkCanEdit.State = NSCellStateValue.On;
				chkCanImport.State = NSCellStateValue.On;
				chkCanViewGlobalLogs.State = NSCellStateValue.On;
				chkCanExport.State = NSCellStateValue.On;
				chkCanViewDetails.State = NSCellStateValue.On;
				chkCanViewInformation.State = NSCellStateValue.On;
				chkAllowDragAndDrop.State = NSCellStateValue.On;
			}

			if (this.repositoryEntitys != null)
			{
				var repositories = ((UserEntity)Model.RoleEntity).UserSecurity.GetRepositories();

				foreach (var repositoryEntity in this.repositoryEntitys)
				{
					// A repository starts out allowed when its ID appears in the repositories
					// already saved for the role.
					var repo = new RepositoryWrapper(repositoryEntity)
					{
						IsAllowed = repositories.Any(c => c.ID == repositoryEntity.ID)
					};

					this.acRepositories.AddObject(repo);
				}
				// Sorts ascending on IsAllowed, so repositories that are not allowed come first.
				this.acRepositories.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("IsAllowed", true) };


			}

			// Refreshes control states after the administrator branch may have changed the
			// checkboxes.
			this.UpdateRights();
		}

		private void InitializeGroups () {

            var groups = this.securityManager.GetAllGroupInfos();
			// With no groups, the grid and cbUserGroupsIDs stay empty, and the early return also
			// skips the sort descriptor.
			if (groups == null) {
				return;
			}

			// The role's group membership comes from ConnectionManager's data source, not from
			// securityManager.
			this.cbUserGroupsIDs.AddRange(ConnectionManager.DataSource.Security.GetUserGroupInfos(this.Model.RoleEntity.ID));

			// After this call, the rows below copy View, Add, Edit and Delete from each group
			// entity.
			SecurityGroupManager.FillGroupInfoAttributes (groups, this.Model.UserSecurity.IsAdministrator,
			    this.CustomSecurityModel.CustomSecurity, this.cbUserGroupsIDs, true, true, true);

			foreach (GroupInfoEntity groupInfo in groups) {

				var gridItem = new GroupInfoGrid {
					ID = groupInfo.ID,
					Name = groupInfo.Name, CanView = groupInfo.View, CanAdd = groupInfo.Add, CanEdit = groupInfo.Edit, CanDelete = groupInfo.Delete
				};
				// Offline, every per-group right stays editable. Online, the row's selection and
				// enabled flags are bound to this controller's keys, so they follow them through
				// KVO.
				if (this.securityManager.DataSourceType == DataSourceType.Offline) {
					gridItem.CanAddEnabled = true;
					gridItem.CanEditEnabled = true;
					gridItem.CanDeleteEnabled = true;
				}
				else {
					gridItem.Bind (new NSString ("selected"), this, "IsAdministrator", ObjectHelper.NSDictionaryEmpty);
					gridItem.Bind (new NSString ("canAddEnabled"), this, "canAdd", ObjectHelper.NSDictionaryEmpty);
					gridItem.Bind (new NSString ("canEditEnabled"), this, "canEdit", ObjectHelper.NSDictionaryEmpty);
					gridItem.Bind (new NSString ("canDeleteEnabled"), this, "canDelete", ObjectHelper.NSDictionaryEmpty);
					
				}

				this.acGroups.AddObject (gridItem);
			}

			// Rows are shown sorted by name, ascending.
			this.acGroups.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor ("Name", true) };
        }

		/// <summary>
		/// Changes only the rows currently arranged, so rows hidden by a filter keep their
		/// IsAllowed value.
		/// </summary>
		private void SelectAllRepositories (bool state) {
			var repositories = this.acRepositories.ArrangedObjects ();

			if (repositories != null && repositories.Length > 0) {
				foreach (var repository in repositories) {
					var repo = repository as RepositoryWrapper;
					if (repo != null) {
						repo.IsAllowed = state;
					}
				}
			}
		}

		/// <summary>
		/// A group is denied a right when its own flag for that right is off or when access is
		/// false. For example, with "add", access true, and groups A (CanAdd) and B (not CanAdd),
		/// the result is [B.ID]. Any rightsType other than "add", "edit" or "delete" gives an empty
		/// array.
		/// </summary>
		private string[] GetDenyGroupIds (string rightsType, bool access) {

			List<string> denyIds = new List<string> ();

			var groups = this.acGroups.ArrangedObjects ();
			if (groups != null) {
				if (groups.Length > 0) {
                    foreach (var group in groups)
                    {
                        var infoGrid = group as GroupInfoGrid;
                        if (infoGrid != null)
                        {
                            if (rightsType.Equals("add"))
                            {
                                if (!infoGrid.CanAdd || !access)
                                {
                                    denyIds.Add(infoGrid.ID.ToString());
                                }
                            }
                            
                            if (rightsType.Equals("edit"))
                            {
                                if (!infoGrid.CanEdit || !access)
                                {
                                    denyIds.Add(infoGrid.ID.ToString());
                                }
                            }
                            
                            if (rightsType.Equals("delete"))
                            {
                                if (!infoGrid.CanDelete || !access)
                                {
                                    denyIds.Add(infoGrid.ID.ToString());
                                }
                            }
                        }
                    }
				}
			}

			return denyIds.ToArray ();
		}



		private void UpdateRights () {
            if (this.securityManager == null) {
				return;
			}

			// The administrator checkbox is hidden whenever the manager supports custom roles.
			chkAdministrator.Hidden = this.securityManager.IsCustomRoleSupported;
			chkCanDelete.Enabled = !this.IsAdministrator;
			chkCanEdit.Enabled = !this.IsAdministrator;
			chkCanAdd.Enabled = !this.IsAdministrator;
			chkCanImport.Enabled = !this.IsAdministrator;
			chkCanViewGlobalLogs.Enabled = !this.IsAdministrator;
			chkCanExport.Enabled = !this.IsAdministrator;
			chkCanViewDetails.Enabled = !this.IsAdministrator;
			chkCanViewInformation.Enabled = !this.IsAdministrator;
			// && binds tighter than ||. The box is hidden when the role is neither administrator
			// nor allowed to add or edit, or when legacy security is off. For example,
			// administrator with legacy security on shows it.
			chkDenyAddInRoot.Hidden = !this.IsAdministrator && !this.CanAdd && !this.CanEdit ||
			                          !ConnectionManager.DataSourceSettings.UseLegacySecurity;
			// Drag and drop stays editable only for a non-administrator who can edit.
			chkAllowDragAndDrop.Enabled = !this.IsAdministrator && this.CanEdit;
		}

		/// <summary>
		/// The only check is that the security name is not empty. If it is, a validation message is
		/// shown and OK is refused.
		/// </summary>
		private bool ValidateData()
		{
			if (string.IsNullOrEmpty(this.Model.UserSecurity.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheTemplateNameIsRequired);
				return false;
			}

			return true;
		}
	}
}
