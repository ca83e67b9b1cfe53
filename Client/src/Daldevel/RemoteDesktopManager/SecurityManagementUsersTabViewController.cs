/*
 * Shows the data source's users in a table and runs the sheets that add, edit, delete, rename or
 * reset the password of the selected user. RefreshDataList rebuilds the list model on every call,
 * carries the current selection over, and ends with CheckProperty. CheckProperty recomputes two
 * key-value observed flags that hide the rename and password menu items. Add and edit both save
 * through SecurityManager, save two-factor settings only when the save changed something, log the
 * result through CheckIfLoginWasChangeAndLogout, and then refresh with the connection cache
 * cleared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using AppKit;
using Client;
using Client.Controls;
using Client.Controls.WelcomeTab;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Action = System.Action;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SecurityManagementUsersTabViewController : BaseSecurityManagementViewController
	{
		/// <summary>
		/// Backing fields for the exported canChangePassword and canRenameLogin properties. Assign
		/// them through those properties, because only the setters raise the change notifications
		/// that the menu bindings observe.
		/// </summary>
		private bool _canChangePassword;
		private bool _canRenameLogin;

		public SecurityManagementUsersTabViewController(IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SecurityManagementUsersTabViewController(NSCoder coder) : base(coder)
		{
		}

		public SecurityManagementUsersTabViewController(SecurityManagementViewController parent) : base("SecurityManagementUsersTabView", NSBundle.MainBundle, parent)
		{
		}

		public void OnSelectionChange(object sender, EventArgs args)
		{
			CheckProperty();
		}

		public override void RefreshDataList(bool forceRefresh)
		{
			if (forceRefresh)
			{
				// A forced refresh clears the connection cache first, so GetAllUsers below reads
				// current data.
				ConnectionManager.ResetCache();
			}
			
			var users = SecurityManager.GetAllUsers(true);

			if (!OptionManager.Options.DisableUserGravatar)
			{
				// Only the first user with a non-empty email gets a Gravatar lookup, and the
				// GravatarEmail in the profile takes precedence over the account email. Users
				// before that one are flagged DisableUserGravatar. If the lookup returns an image,
				// the loop breaks, leaving that user and all later users unflagged. Otherwise that
				// user and every later user are flagged. Example: A (no email), B (image found), C
				// gives A flagged, B and C unflagged.
				bool foundEmail = true;

				foreach (var user in users)
				{
					if (foundEmail)
					{
						var email = user.UserAccount.Email;

						if (!String.IsNullOrEmpty(user.UserProfile.GravatarEmail))
						{
							email = user.UserProfile.GravatarEmail;
						}

						Daldevel.Drawing.Image gravatarImage = null;
						if (!String.IsNullOrEmpty(email))
						{
							gravatarImage = GravatarManager.GetGravatar(email, user.Display);
							foundEmail = false;
						}

						if (gravatarImage != null)
						{
							break;
						}
					}

					user.DisableUserGravatar = true;
				}
			}

			var model = new SimpleArrayModel();
			model.InsertObjects(users.Select(c => new BindingNode(new UserEntityModel(c))).ToArray());

			if (ListModel != null)
			{
				// The handler is detached from the old model before it is discarded, and the old
				// model's selection is copied into the new model.
				ListModel.OnSelectionChange -= OnSelectionChange;

				model.SelectionIndexes = ListModel.SelectionIndexes;
			}

			// The array controller's selection is captured before the model swap and reapplied
			// after it.
			NSIndexSet idx = null;
			if (arrayList != null)
			{
				idx = arrayList.SelectionIndexes;
			}
			
			ListModel = model;
			ListModel.OnSelectionChange += OnSelectionChange;

			if (idx != null)
			{
				arrayList.SelectionIndexes = idx;
			}
			
			// Each DataPropertyName must match a property of UserEntityModel. The first column is
			// a 20-point status image with no header.
			ColumnBindings = new ColumnBinding[]
			{
				new ImageColumnBinding()
				{
					Name = "UserStatus",
					HeaderText = string.Empty,
					DataPropertyName = "UserStatusImage",
					Width = 20,
				},

				new ColumnBinding()
				{
					Name = "UserAccountLogin",
					HeaderText = UIResources.gbLogin,
					DataPropertyName = "UserAccountLogin",
					Width = 190,
				},
				new ColumnBinding()
				{
					Name = "UserSecurityName",
					HeaderText = UIResources.gbName,
					DataPropertyName = "UserSecurityName",
					Width = 190,
				},
				new ColumnBinding()
				{
					Name = "UserAccountEmail",
					HeaderText = UIResources.gbEmail,
					DataPropertyName = "UserAccountEmail",
					Width = 190,
				},
				new ColumnBinding()
				{
					Name = "ServerUserType",
					HeaderText = UIResources.gbAuthenticationType,
					DataPropertyName = "ServerUserType",
					Width = 190,
				},
				new ColumnBinding()
				{
					Name = "UserAccountTypeString",
					HeaderText = UIResources.gbUserType,
					DataPropertyName = "UserAccountTypeString",
					Width = 190,
				},
			};
			
			// Recomputes the rename and password flags for whatever is selected after the reload.
			CheckProperty();
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Double-clicking a row opens the same edit sheet as the Edit menu item.
			tvList.DoubleClick += Delegate_OnEditUser;

			NSButton type = abActions.AddActionButton(Delegate_OnAddUser, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddUser);
			type = abActions.AddActionButton(Delegate_OnDeleteUser, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDeleteUser);
			// The delete button, and each menu item below, is enabled only while acList has a
			// selection.
			type.Bind("Enabled", acList, "HasSelection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			var item1 = new ActionBar.MenuItem(UIResources.mnuEditUser, Delegate_OnEditUser);
			item1.NativeItem.Bind("Enabled", acList, "HasSelection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			
			var item2 = new ActionBar.MenuItem(UIResources.mnuRenameLogin, Delegate_OnRenameUserLogin);
			item2.NativeItem.Bind("Enabled", acList, "HasSelection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			// NSNegateBoolean hides the item whenever canRenameLogin is false. The password item
			// below is hidden the same way by canChangePassword.
			item2.NativeItem.Bind("Hidden", this, "canRenameLogin", NSDictionary.FromObjectAndKey(NSValueTransformer.GetValueTransformer("NSNegateBoolean"), AppkitConstants.NSValueTransformerBindingOption));
			
			var item3 = new ActionBar.MenuItem(UIResources.mnuChangePassword, Delegate_OnResetPassword);
			item3.NativeItem.Bind("Enabled", acList, "HasSelection", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));			
			item3.NativeItem.Bind("Hidden", this, "canChangePassword", NSDictionary.FromObjectAndKey(NSValueTransformer.GetValueTransformer("NSNegateBoolean"), AppkitConstants.NSValueTransformerBindingOption));

			NSPopUpButton menu = abActions.AddMenuButton(NSImage.ImageNamed(NSImageName.ActionTemplate), item1, ActionBar.MenuItem.SeparatorItem, item2, item3);

			NSButton refresh = abActions.AddActionButton(Delegate_OnRefresh, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);
			
			// Rows are sorted ascending by login, and the first row is selected initially.
			arrayList.SortDescriptors = new [] { new NSSortDescriptor("UserAccountLogin", true)};
			arrayList.SelectionIndex = 0;
		}

		/// <summary>
		/// If the base refuses to release, this returns false and leaves the double-click handler
		/// attached.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
				return false;

			if (tvList != null)
			{
				tvList.DoubleClick -= Delegate_OnEditUser;
			}
			
			return true;
		}

		/// <summary>
		/// With no selection, both flags become false. Otherwise each flag requires a server user
		/// type that is not assumed, and a type of either Mixed, or Advanced with
		/// IntegratedSecurity false in the custom security. canChangePassword additionally requires
		/// SecurityManager.IsResetPasswordAllowed.
		/// </summary>
		void CheckProperty()
		{
			var user = SelectedUser;
			
			canRenameLogin = user != null && !user.UserSecurity.IsServerUserTypeAssumed &&
				(user.UserSecurity.ServerUserType == ServerUserType.Mixed ||
				(user.UserSecurity.ServerUserType == ServerUserType.Advanced && user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity == false)
				);
			
			canChangePassword = user != null && SecurityManager.IsResetPasswordAllowed && !user.UserSecurity.IsServerUserTypeAssumed &&
				(user.UserSecurity.ServerUserType == ServerUserType.Mixed || (user.UserSecurity.ServerUserType == ServerUserType.Advanced && user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity == false)
				);
		}

		/// <summary>
		/// NoChange shows an error and returns false. Insert and Update log the added or edited
		/// user. Any other result returns true without logging.
		/// </summary>
		bool CheckIfLoginWasChangeAndLogout(UserEntity user, SaveDataRowResult saveType)
		{
			switch (saveType)
			{
				case SaveDataRowResult.NoChange:

					UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
					return false;

				case SaveDataRowResult.Insert:
					SecurityManager.LogUserAdded(user);
					break;

				case SaveDataRowResult.Update:
					SecurityManager.LogUserEdited(user);
					break;
			}

			return true;
		}
		
		public SecurityManagementUsersTabView View
		{
			get { return (SecurityManagementUsersTabView)base.View; }
		}

		protected override NSArrayController arrayList
		{
			get { return acList; }
		}

		protected override NSTableView tableViewList
		{
			get { return tvList; }
		}

		/// <summary>
		/// Returns the entity of the first selected row. Returns null when nothing is selected or
		/// when that row is not a BindingNode wrapping a UserEntityModel.
		/// </summary>
		private UserEntity SelectedUser
		{
			get
			{
				if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
				{
					return null;
				}

				var userBinding = arrayList.SelectedObjects[0] as BindingNode;
				
				if (userBinding == null)
				{
					return null;
				}

				var userModel = userBinding.ContentObject as UserEntityModel;

				if (userModel == null)
				{
					return null;
				}

				return userModel.UserEntity;
			}
		}
		
		/// <summary>
		/// Exported so the Hidden binding on the password menu item can observe it. WillChangeValue
		/// and DidChangeValue notify that binding on every assignment.
		/// </summary>
		[Export("canChangePassword")]
		private bool canChangePassword
		{
			get { return _canChangePassword; }
			set
			{
				WillChangeValue("canChangePassword");
				_canChangePassword = value;
				DidChangeValue("canChangePassword");
			}
		}

		[Export("canRenameLogin")]
		private bool canRenameLogin
		{
			get { return _canRenameLogin; }
			set
			{
				WillChangeValue("canRenameLogin");
				_canRenameLogin = value;
				DidChangeValue("canRenameLogin");
			}
		}

		// Events
		void Delegate_OnAddUser(object sender, EventArgs e)
		{
			// Both the user limit and the subscription expiry are checked before any entity or
			// sheet is created.
			if (SecurityManager.IsMaximumUserReached)
			{
				UIManager.ShowMessage(MsgResources.YouHaveReachedTheMaximumUserCount);
				return;
			}
			
			if (SecurityManager.IsDataSourceExpired)
			{
				UIManager.ShowExpiredSubscriptionMessage();
				return;
			}

			UserEntity user = UserEntity.Create();

			// Defaults come from the first configured user template, or from an empty template
			// when none exist.
			UserInfoTemplate template = ConnectionManager.DataSourceSettings.UserTemplatesArray.FirstOrDefault();

			if (template == null)
			{
				template = new UserInfoTemplate();
			}

			CustomSecurity security = new CustomSecurity();
			if (template.CustomSecurity != null)
			{
				// The template's security is cloned, so the changes below do not alter the
				// template itself.
				security = template.CustomSecurity.Clone();
			}

			// Manager gets add, edit, delete and move rights, and may add in the root.
			// Administrator only sets IsAdministrator. Any other user type keeps the template
			// values.
			switch (template.UserType)
			{
				case UserType.Manager:
					user.UserSecurity.CanAdd = true;
					user.UserSecurity.CanDelete = true;
					user.UserSecurity.CanEdit = true;

					security.DenyAddInRoot = false;
					security.CanMove = true;
					break;
				case UserType.Administrator:
					user.UserSecurity.IsAdministrator = true;
					break;
			}

			user.UserSecurity.CustomSecurity = security.ToXml();
			user.UserSecurity.UserLicenceType = template.UserLicenceType;
			
			SaveDataRowResult result = SaveDataRowResult.NoChange;
			var controller = new UserInfoViewController(new UserEntityModel(user), SecurityManager, true);

			// The same controller's sheet is shown again for as long as SaveUser returns NoChange.
			// Cancel returns immediately, with no logging and no refresh.
			while(result == SaveDataRowResult.NoChange)
			{
				if (DialogHelper.RunSheetForController(controller, View.Window) == DialogResult.Cancel)
					return;

				result = SecurityManager.SaveUser(controller.Model.UserEntity, false, controller.Password, new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(controller.CreateSQLServerLogin, controller.IntegratedSecurity), controller.UserGroupInfos, SaveUserElement.All);
			}

			// Two-factor settings are saved only after a save that inserted or updated the user. A
			// failure shows an error but does not undo the user save.
			if (SecurityManager.IsTwoFactorSupported && result != SaveDataRowResult.NoChange)
			{
				if (!controller.SaveTwoFactor())
				{
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveTwoFactor);
				}
			}
			
			CheckIfLoginWasChangeAndLogout(user, result);

			RefreshDataList(true);
		}

		void Delegate_OnDeleteUser(object sender, EventArgs e)
		{
			UserEntity user = SelectedUser;
			
			if (user == null)
			{
				return;
			}

			if (UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheUserX, user.UserSecurity.Name)) != DialogResult.Yes)
				return;

			if (SecurityManager.DeleteUser(user))
			{
				SecurityManager.LogUserDeleted(user);
			}

			RefreshDataList(true);
		}

		void Delegate_OnRefresh(object sender, EventArgs e)
		{
			RefreshDataList(true);
		}
		
		void Delegate_OnResetPassword(object sender, EventArgs e)
		{
			// The dialog is told whether the user type is Mixed. SelectedUser is read again when
			// the dialog returns OK.
			var controller = new ResetPasswordViewController(SelectedUser.UserSecurity.ServerUserType == ServerUserType.Mixed);
			
			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				if (!SecurityManager.ResetPassword(SelectedUser, controller.Password))
				{
					UIService.ShowErrorMessage(MsgResources.UnableToChangeTheUserPassword); 
				}
			}
		}

		void Delegate_OnEditUser(object sender, EventArgs e)
		{
			UserEntity user = SelectedUser;
			
			if (user == null)
			{
				return;
			}
			
			// The sheet edits a clone, so cancelling leaves the listed entity unchanged. The ID is
			// read from the clone.
			user = (UserEntity)user.Clone();
			var originalGuid = user.UserSecurity.ID;

			var controller = new UserInfoViewController(new UserEntityModel(user), SecurityManager);

			if (DialogHelper.RunSheetForController(controller, View.Window) == DialogResult.Cancel)
				return;

			SaveDataRowResult result = SecurityManager.SaveUser(user, true, null, new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(controller.CreateSQLServerLogin, controller.IntegratedSecurity), controller.UserGroupInfos, SaveUserElement.All);

			if (SecurityManager.IsTwoFactorSupported)
			{
				if (result != SaveDataRowResult.NoChange)
				{
					if (!controller.SaveTwoFactor())
					{
						UIManager.ShowErrorMessage(MsgResources.UnableToSaveTwoFactor);
					}
				}
			}
			
			CheckIfLoginWasChangeAndLogout(user, result);

			RefreshDataList(true);
		}

		void Delegate_OnRenameUserLogin(object sender, EventArgs e)
		{
			// Opens the rename sheet for the selected user.
			DialogHelper.RunSheetForController(new RenameUserViewController(SelectedUser, SecurityManager));
		}
	}
}
