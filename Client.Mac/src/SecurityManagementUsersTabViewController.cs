/*
 * Lists users in a table and runs add, edit, remove, assign-roles and refresh for them, with the
 * same layout as the roles tab. AwakeFromNib builds the action bar, binds three buttons' enabled
 * state to the array controller and wires double-click to edit; Release undoes that wiring.
 * RefreshDataList reloads every user from SecurityManager into a new SimpleArrayModel while
 * keeping the selected row index. Each action resolves the selected user through _SelectedUser and
 * shows a sheet or alert over the tab's window. It then saves or deletes through SecurityManager,
 * logs the change and reloads with the cache reset.
 */
using System;
using System.Linq;
using AppKit;
using CoreFoundation;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager {

	[Register("SecurityManagementUsersTabViewController")]
	public partial class SecurityManagementUsersTabViewController : BaseSecurityManagementViewController {

		#region Outlets

		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		NSTableView tvList { get; set; }

		#endregion

		#region Constructors

		public SecurityManagementUsersTabViewController(IntPtr handle) : base(handle) {
		}

		[Export("initWithCoder:")]
		public SecurityManagementUsersTabViewController(NSCoder coder) : base(coder) {
		}

		public SecurityManagementUsersTabViewController(SecurityManagementViewController parent) : base("SecurityManagementUsersTabViewController", NSBundle.MainBundle, parent) {
			// Only this parent-based constructor assigns tabNameKey; the handle and coder
			// constructors leave it untouched.
			tabNameKey = "Users";
		}

		#endregion

		#region Properties

		public new SecurityManagementUsersTabView View {
			get { return (SecurityManagementUsersTabView) base.View; }
		}

		protected override NSArrayController arrayList {
			get { return acList; }
		}

		protected override NSTableView tableViewList {
			get { return tvList; }
		}

		/// <summary>
		/// Returns null unless the first selected row is a BindingNode whose content is a
		/// UserEntityModel; later rows of a multiple selection are ignored.
		/// </summary>
		UserEntity _SelectedUser {
			get {
                if ((arrayList == null) || (arrayList.SelectedObjects == null) || (arrayList.SelectedObjects.Length == 0)) {
                    return null;
                }
                BindingNode item = arrayList.SelectedObjects[0] as BindingNode;
                if (item == null) {
                    return null;
                }
                UserEntityModel selecteditem = item.ContentObject as UserEntityModel;
                if (selecteditem == null) {
                    return null;
                }
                return selecteditem.UserEntity;
			}
		}

		#endregion

		#region Overridden Methods

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			// Paired with the removal in Release; both name actEdit, the same handler the edit
			// button uses.
			tvList.DoubleClick += actEdit;

			{
				NSButton butAdd = abActions.AddActionButton(actNewUser, NSImage.ImageNamed(KnownImages.ToolbarAddName), UIResources.butAddUserInfo);
			}
			{
				NSButton butRem = abActions.AddActionButton(actRemoveUser, NSImage.ImageNamed(KnownImages.ToolbarRemoveName), UIResources.butRemove);
				// Remove, edit and assign share this canRemove binding through
				// HasSelectionTransformer; add and refresh are always enabled.
				butRem.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			{
				NSButton butEdit = abActions.AddActionButton(actEdit, NSImage.ImageNamed(KnownImages.ToolbarEditName), UIResources.butEdit);
				butEdit.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			{
				NSButton butAssignRoles = abActions.AddActionButton(actAssignRoles, NSImage.ImageNamed(KnownImages.Roles), UIResources.mnuAssignRoles);
				butAssignRoles.Bind(new NSString("enabled"), acList, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
			abActions.AddActionButton(actRefresh, NSImage.ImageNamed(KnownImages.ToolbarRefreshName), UIResources.butRefresh);

			// Sorts on the Username key, while the name column below displays the Name property.
			arrayList.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Username", true) };
			arrayList.SelectionIndex = 0;
		}

		public override void RefreshDataList(bool forceRefresh) {
			// Every caller in this class passes true, so each reload clears ConnectionManager's
			// cache first.
			if (forceRefresh) {
				ConnectionManager.ResetCache();
			}
			SimpleArrayModel datasource = new SimpleArrayModel();
            // The BindingNode and UserEntityModel nesting here is what _SelectedUser unwraps.
            datasource.InsertObjects(SecurityManager.GetAllUsers(false).Select(x => new BindingNode(new UserEntityModel(x))).ToArray());

			if (ListModel != null) {
				datasource.SelectionIndexes = ListModel.SelectionIndexes;
			}

			// Captured before ListModel changes and restored after, by position: if a user is
			// deleted above the selected row, the same index now points at the next user.
			var indexes = arrayList != null ? arrayList.SelectionIndexes : null;

			ListModel = datasource;

			if (indexes != null) {
				arrayList.SelectionIndexes = indexes;
			}

			// Name column is 120 wide here, narrower than the roles tab's 190.
			ColumnBindings = new ColumnBinding[]
			{
				new ImageColumnBinding { Name = "cmImage", HeaderText = string.Empty, DataPropertyName="Image", Width = 20 },
				new ColumnBinding { Name = "cmUsername", HeaderText = UIResources.gbName, DataPropertyName = "Name", Width = 120 },
				new ColumnBinding { Name = "cmDescription", HeaderText = UIResources.gbDescription, DataPropertyName = "Description", Width = 300 },
			};
		}

		/// <summary>
		/// Unhooks the double-click only after the base release succeeds; a false result leaves it
		/// attached.
		/// </summary>
		public override bool Release() {
			if (!base.Release()) {
				return false;
			}

			tvList.DoubleClick -= actEdit;

			return true;
		}

		#endregion

		#region Actions

		void actRefresh(object sender, EventArgs e) {
			RefreshDataList(true);
		}

		/// <summary>
		/// An expired data source stops this before any sheet opens. Since no return sits inside
		/// try, Parent.RefreshData runs on every path past that check, cancel included.
		/// </summary>
		void actNewUser(object sender, EventArgs e) {
			if (SecurityManager.IsDataSourceExpired) {
				Kernel.UIService.ShowExpiredSubscriptionMessage();
				return;
			}
			UserInfoViewController viewController = new UserInfoViewController(new UserEntityModel(UserEntity.Create()), SecurityManager, true);
			try {
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.OK) {
					// Besides the entity, the save takes the group infos, UserInfoSense, original
					// password and options gathered by the sheet; only Success logs and reloads.
					if (SecurityManager.SaveUser(viewController.Model.UserEntity, viewController.UserGroupInfos, viewController.UserInfoSense, viewController.OriginalPassword, viewController.UserOptions) == SaveDataRowResult.Success) {
						SecurityManager.LogUserAdded(viewController.Model.UserEntity);
						RefreshDataList(true);
					} else {
						Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveUser, false);
					}
				}
			} finally {
				viewController.Release();
			}
			Parent.RefreshData();
		}

		void actRemoveUser(object sender, EventArgs e) {
			UserEntity selectedUser = _SelectedUser;
			if (selectedUser == null) {
				return;
			}
			// Any result other than OK from the warning alert cancels the delete.
			if (DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DoYouReallyWantToDeleteTheUserX, selectedUser.UserSecurity.Name), "Yes", "No") != DialogResult.OK) {
				return;
			}

			// Only a successful delete is logged, but the list reloads either way.
			if (SecurityManager.DeleteUser(selectedUser)) {
				SecurityManager.LogUserDeleted(selectedUser);
			}

			RefreshDataList(true);
		}

		void actEdit(object sender, EventArgs e) {
			UserEntity selectedUser = _SelectedUser;
			if (selectedUser == null) {
				return;
			}

			// Edits a clone so a cancelled sheet leaves the listed entity unchanged.
			UserInfoViewController viewController = new UserInfoViewController(new UserEntityModel((UserEntity) selectedUser.Clone()), SecurityManager, false);
			try {
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.OK) {
					// Same save call and Success check as adding; only the log entry differs, and
					// no parent refresh follows.
					if (SecurityManager.SaveUser(viewController.Model.UserEntity, viewController.UserGroupInfos, viewController.UserInfoSense, viewController.OriginalPassword, viewController.UserOptions) == SaveDataRowResult.Success) {
						SecurityManager.LogUserEdited(viewController.Model.UserEntity);
						RefreshDataList(true);
					} else {
						Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveUser, false);
					}
				}
			} finally {
				viewController.Release();
			}
		}

		void actAssignRoles(object sender, EventArgs e) {
			UserEntity selectedUser = _SelectedUser;
			if (selectedUser == null) {
				return;
			}

			// Unlike add and edit, this passes the live entity rather than a clone.
			RoleInfoUserViewController viewController = new RoleInfoUserViewController(new UserEntityModel(selectedUser), SecurityManager);
			try {
				// Only OK refreshes the parent; the users list itself is not reloaded.
				if (DialogHelper.RunSheetForController(viewController, View.Window) == DialogResult.OK) {
					Parent.RefreshData();
				}
			} finally {
				viewController.Release();
			}
		}

		#endregion
	}

	[Register("SecurityManagementUsersTabView")]
	public class SecurityManagementUsersTabView : BaseView {

		#region Constructors

		/// <summary>
		/// Handle constructor for an existing native view; nib loading uses the coder constructor
		/// below.
		/// </summary>
		public SecurityManagementUsersTabView(IntPtr handle) : base(handle) {
		}

		[Export("initWithCoder:")]
		public SecurityManagementUsersTabView(NSCoder coder) : base(coder) {
		}

		#endregion
	}
}
