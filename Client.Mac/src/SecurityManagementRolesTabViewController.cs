/*
 * Lists security roles in a table and runs the add, edit, remove, assign-roles and refresh actions
 * for them. AwakeFromNib builds the action bar and binds button enablement to the array
 * controller. RefreshDataList loads every role from SecurityManager into a new SimpleArrayModel
 * and keeps the previously selected row index. Each action resolves the current row through
 * _SelectedRole and shows a sheet or alert over the tab's window. It then saves or deletes through
 * SecurityManager, logs the change and reloads the list with the cache reset. Release detaches the
 * double-click handler that AwakeFromNib attached.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Client;
using Client.Scaffolds;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager {
	/// <summary>
	/// Registered under this name so the nib can instantiate it; arrayList and tableViewList hand
	/// the base class the outlets wired in that nib.
	/// </summary>
	[Register("SecurityManagementRolesTabViewController")]
	public class SecurityManagementRolesTabViewController : BaseSecurityManagementViewController {
		#region Outlets

		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		NSTableView tvList { get; set; }

		#endregion

		#region Constructors

		public SecurityManagementRolesTabViewController(IntPtr handle) : base(handle) {
		}

		[Export("initWithCoder:")]
		public SecurityManagementRolesTabViewController(NSCoder coder) : base(coder) {
		}

		/// <summary>
		/// Loads the nib of the same name from the main bundle; the parent is reached later through
		/// Parent.RefreshData after an add or a role assignment.
		/// </summary>
		public SecurityManagementRolesTabViewController(SecurityManagementViewController parent) : base("SecurityManagementRolesTabViewController", NSBundle.MainBundle, parent) {
		}

		#endregion

		#region Properties

		public new SecurityManagementRolesTabView View {
			get { return (SecurityManagementRolesTabView) base.View; }
		}

		protected override NSArrayController arrayList {
			get { return acList; }
		}

		protected override NSTableView tableViewList {
			get { return tvList; }
		}

        /// <summary>
        /// Walks the first selected row down to its RoleEntity and returns null when there is no
        /// array controller, no selection, or the row is not a BindingNode holding a
        /// RoleEntityModel. Every action treats null as nothing to do, and with several rows
        /// selected only the first counts.
        /// </summary>
        RoleEntity _SelectedRole {
			get {
                if ((arrayList == null) || (arrayList.SelectedObjects == null) || (arrayList.SelectedObjects.Length == 0)) {
                    return null;
                }
                BindingNode item = arrayList.SelectedObjects[0] as BindingNode;
                if (item == null) {
                    return null;
                }
                RoleEntityModel selecteditem = item.ContentObject as RoleEntityModel;
                if (selecteditem == null) {
                    return null;
                }
                return selecteditem.RoleEntity;
			}
		}

		#endregion

		#region Overridden Methods

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			// Double-click runs the same handler as the edit button; Release removes it again, so
			// the two lines must stay paired.
			tvList.DoubleClick += actEditRole;

			{
				NSButton butAdd = abActions.AddActionButton(actAddRole, NSImage.ImageNamed(KnownImages.ToolbarAddName), UIResources.butAddRoleInfo);
			}
			{
				NSButton butRem = abActions.AddActionButton(actRemoveRole, NSImage.ImageNamed(KnownImages.ToolbarRemoveName), UIResources.butRemove);
				// Enabled state follows the array controller's canRemove key, passed through
				// HasSelectionTransformer; edit and assign below reuse this exact binding, while
				// add and refresh stay unbound.
				butRem.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			{
				NSButton butEdit = abActions.AddActionButton(actEditRole, NSImage.ImageNamed(KnownImages.ToolbarEditName), UIResources.butEdit);
				butEdit.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			{
				NSButton butAssignRoles = abActions.AddActionButton(actAssignRoles, NSImage.ImageNamed(KnownImages.Roles), UIResources.mnuAssignRoles);
				butAssignRoles.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			abActions.AddActionButton(actRefresh, NSImage.ImageNamed(KnownImages.ToolbarRefreshName), UIResources.butRefresh);

			// Sorts ascending on the Name key, then selects index 0.
			arrayList.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
			arrayList.SelectionIndex = 0;
		}

		public override void RefreshDataList(bool forceRefresh) {
			// With forceRefresh, ConnectionManager's cache is cleared before the roles are read;
			// every action in this class passes true.
			if (forceRefresh) {
				ConnectionManager.ResetCache();
			}
			SimpleArrayModel datasource = new SimpleArrayModel();
            // Each role is wrapped as RoleEntityModel inside a BindingNode; _SelectedRole unwraps
            // exactly this nesting, so changing one means changing the other.
            datasource.InsertObjects(SecurityManager.GetAllRoles(false).Select(x => new BindingNode(new RoleEntityModel(x))).ToArray());

			if (ListModel != null) {
				datasource.SelectionIndexes = ListModel.SelectionIndexes;
			}

			// The controller's selection is captured before ListModel is replaced and written back
			// afterwards. Indexes are positions, so if a reload changes order or count, a restored
			// index of 2 selects whatever row now sits third.
			var indexes = arrayList != null ? arrayList.SelectionIndexes : null;

			ListModel = datasource;

			if (indexes != null) {
				arrayList.SelectionIndexes = indexes;
			}

			// Three columns, each bound to a model property by DataPropertyName: a 20-wide image,
			// Name at 190 and Description at 300.
			ColumnBindings = new ColumnBinding[]
			{
				new ImageColumnBinding { Name = "cmImage", HeaderText = string.Empty, DataPropertyName="Image", Width = 20 },
				new ColumnBinding { Name = "cmRolename", HeaderText = UIResources.gbName, DataPropertyName = "Name", Width = 190 },
				new ColumnBinding { Name = "cmDescription", HeaderText = UIResources.gbDescription, DataPropertyName = "Description", Width = 300 },
			};
		}

		/// <summary>
		/// If the base release refuses, this returns false and leaves the double-click handler
		/// attached.
		/// </summary>
		public override bool Release() {
			if (!base.Release()) {
				return false;
			}

			tvList.DoubleClick -= actEditRole;

			return true;
		}

		#endregion

		#region Actions

		/// <summary>
		/// Stops with a message when the data source is expired. Otherwise it opens the sheet on a
		/// freshly created role whose custom security is a serialized CustomSecurity(false).
		/// </summary>
		void actAddRole(object sender, EventArgs e) {
			if (SecurityManager.IsDataSourceExpired) {
				Kernel.UIService.ShowExpiredSubscriptionMessage();
				return;
			}
			RoleInfoViewController viewController = new RoleInfoViewController(new RoleEntityModel(RoleEntity.Create()) { UserSecurity = { CustomSecurity = SerializationManager.SaveObjectToString(new CustomSecurity(false))} }, SecurityManager, true);
			try {
				// Cancel returns from inside try, so finally still releases the sheet controller
				// but Parent.RefreshData below is skipped; a failed save still reaches it.
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.Cancel) {
					return;
				}
				// Only Success counts as a saved new role; any other result shows the save error
				// and leaves the list unrefreshed.
				if (SecurityManager.SaveRole(viewController.Model.RoleEntity, viewController.UserGroupInfos, SaveRoleElement.All) == SaveDataRowResult.Success) {
					SecurityManager.LogRoleAdded(viewController.Model.RoleEntity);
					RefreshDataList(true);
				} else {
					Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveRole, false);
				}
			} finally {
				viewController.Release();
			}
			Parent.RefreshData();
		}

		void actEditRole(object sender, EventArgs e) {
            RoleEntity selectedRole = _SelectedRole;
			if (selectedRole == null) {
				return;
			}

			// The sheet edits a clone, so fields changed in a cancelled sheet never touch the
			// entity shown in the list.
			RoleInfoViewController viewController = new RoleInfoViewController(new RoleEntityModel((RoleEntity) selectedRole.Clone()), SecurityManager, false);
			try {
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.Cancel) {
					return;
				}
				// Here the save must return Updated; any other value, Success included, shows the
				// save error. No Parent.RefreshData call follows an edit.
				if (SecurityManager.SaveRole(viewController.Model.RoleEntity, viewController.UserGroupInfos, SaveRoleElement.All) == SaveDataRowResult.Updated) {
					SecurityManager.LogRoleEdited(viewController.Model.RoleEntity);
					RefreshDataList(true);
				} else {
					Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveRole, false);
				}
			} finally {
				viewController.Release();
			}
		}

		void actAssignRoles(object sender, EventArgs e) {
            RoleEntity selectedRole = _SelectedRole;
			if (selectedRole == null) {
				return;
			}

			// Like the users tab, this hands over the live entity; the controller is released
			// when the sheet closes.
			RoleInfoAssignViewController viewController = new RoleInfoAssignViewController(new RoleEntityModel(selectedRole), SecurityManager);
			try {
				// Only OK refreshes the parent; this tab's own list is not reloaded.
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.OK) {
					Parent.RefreshData();
				}
			} finally {
				viewController.Release();
			}
		}

		void actRemoveRole(object sender, EventArgs e) {
            RoleEntity selectedRole = _SelectedRole;
			if (selectedRole == null) {
				return;
			}
			// Proceeds only when the alert returns OK; the prompt names the role by
			// UserSecurity.Name.
			if (DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DoYouReallyWantToDeleteTheRoleX, selectedRole.UserSecurity.Name), "Yes", "No") != DialogResult.OK) {
				return;
			}

			// Log and reload happen only when DeleteRole returns true; a false result leaves the
			// list as it was and shows no message.
			if (SecurityManager.DeleteRole(selectedRole)) {
				SecurityManager.LogRoleDeleted(selectedRole);
				RefreshDataList(true);
			}
		}

		void actRefresh(object sender, EventArgs e) {
			RefreshDataList(true);
		}

		#endregion
	}

	[Register("SecurityManagementRolesTabView")]
	public partial class SecurityManagementRolesTabView : BaseView {
		#region Constructors

		/// <summary>
		/// Handle constructor for wrapping an existing native view; the coder constructor below
		/// serves nib loading.
		/// </summary>
		public SecurityManagementRolesTabView(IntPtr handle) : base(handle) {
		}

		[Export("initWithCoder:")]
		public SecurityManagementRolesTabView(NSCoder coder) : base(coder) {
		}

		#endregion
	}
}
