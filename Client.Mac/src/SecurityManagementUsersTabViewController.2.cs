/*
 * Drives the Users tab of the security management screen on macOS: it lists every user in a
 * sortable, bound table and offers add, delete, edit, rename-login, change-password and refresh
 * actions. RefreshDataList rebuilds the list model from SecurityManager, keeps the current
 * selection, redefines the columns and then calls UpdateCanProperties. UpdateCanProperties sets
 * two key-value-observed flags that hide or show the rename and change-password menu items. Every
 * action reads the current row through SelectedUserEntity, shows a sheet dialog, saves and logs
 * through SecurityManager and PersistData, and then forces a refresh. Release detaches the table's
 * double-click handler after the base class releases.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Business.DataSources.SecuritySubDataSource;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name lets the Objective-C runtime create this class when a nib or storyboard
    /// refers to that name, so it must match the name used there.
    /// </summary>
    [Register("SecurityManagementUsersTabViewController")]
    public class SecurityManagementUsersTabViewController : BaseSecurityManagementViewController
    {
        /// <summary>
        /// Used by the runtime to wrap an existing native instance; there is nothing to initialise
        /// here.
        /// </summary>
        public SecurityManagementUsersTabViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// This constructor is required to be able to call it from a storyboard.
        /// </summary>
        /// <param name="coder"></param>
        [Export("initWithCoder:")]
        public SecurityManagementUsersTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib of the same name from the main bundle and hands the owning security
        /// management controller to the base class.
        /// </summary>
        public SecurityManagementUsersTabViewController(SecurityManagementViewController parent) : base("SecurityManagementUsersTabViewController", NSBundle.MainBundle, parent)
        {
        }

        /// <summary>
        /// Wires the table and action bar once the outlets are connected; this is the point where
        /// abActions, acList and tvList can first be used.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Double-clicking a row opens the same edit dialog as the Edit menu item.
            tvList.DoubleClick += this.OnEditUser;

            abActions.AddActionButton(this.OnAddUser, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddUser);
            // The delete button's Enabled is bound to the array controller's CanRemove key through
            // HasSelectionTransformer, so it follows the table selection with no code in the
            // handlers.
            abActions.AddActionButton(this.OnDeleteUser, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDeleteUser).Bind(new NSString(AppkitConstants.Enabled), acList, AppkitConstants.CanRemove, NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            ActionBar.MenuItem mniEdit = new ActionBar.MenuItem(UIResources.mnuEditUser, this.OnEditUser);
            // Edit, rename and change password all use the same Enabled binding as the delete
            // button.
            mniEdit.NativeItem.Bind(new NSString(AppkitConstants.Enabled), acList, AppkitConstants.CanRemove, NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            ActionBar.MenuItem mniRenameLogin = new ActionBar.MenuItem(UIResources.mnuRenameLogin, OnMnuRenameLoginClick);
            mniRenameLogin.NativeItem.Bind(new NSString(AppkitConstants.Enabled), acList, AppkitConstants.CanRemove, NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            // Hidden is bound to canRenameLogin through the negate-boolean transformer.
            mniRenameLogin.NativeItem.Bind(new NSString(AppkitConstants.Hidden), this, nameof(canRenameLogin), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            ActionBar.MenuItem mniChangePassword = new ActionBar.MenuItem(UIResources.mnuChangePassword, this.OnChangePassword);
            mniChangePassword.NativeItem.Bind(new NSString(AppkitConstants.Enabled), acList, AppkitConstants.CanRemove, NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            // Hidden is the negation of canChangePassword, so the item disappears whenever
            // UpdateCanProperties sets that flag to false.
            mniChangePassword.NativeItem.Bind(new NSString(AppkitConstants.Hidden), this, nameof(canChangePassword), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Groups the edit, rename and change-password items under one action-template pop-up,
            // with a separator after Edit.
            NSPopUpButton btnMore = abActions.AddMenuButton(NSImage.ImageNamed(NSImageName.ActionTemplate),
                                                   mniEdit,
                                                   ActionBar.MenuItem.SeparatorItem,
                                                   mniRenameLogin, mniChangePassword);

            NSButton btnRefresh = abActions.AddActionButton(this.OnRefreshButtonClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // Rows are sorted in ascending order on the ToStringAsText key of each arranged
            // object.
            this.arrayList.SortDescriptors = new NSSortDescriptor[] {
               new NSSortDescriptor("ToStringAsText", true)
            };

            // Selects the first row so the selection-bound items start enabled when the list has
            // at least one entry.
            this.arrayList.SelectionIndex = 0;
        }
		
        /// <summary>
        /// Callback when the selection changes in this controller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnSelectionChange(object sender, EventArgs args)
        {
            // Refresh the binding for the menu item
            this.UpdateCanProperties();
        }

        /// <summary>
        /// Rebuilds the whole list model on each call; forceRefresh first clears the
        /// ConnectionManager cache so the next GetAllUsers call is not answered from stale data.
        /// </summary>
        public override void RefreshDataList(bool forceRefresh)
        {
            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            UserEntity[] users = SecurityManager.GetAllUsers(true);

            // Gravatar lookup stops at the first user with a usable email. Users before that one,
            // and that user and all later users when no image comes back, get DisableUserGravatar
            // set. Example: with A (no email), B (email, no image) and C, all three are disabled.
            // If B had returned an image, only A is disabled.
            if (!OptionManager.Options.DisableUserGravatar)
            {
                bool first = true;
                foreach (UserEntity ue in users)
                {
                    if (first)
                    {
                        string email = ue.UserAccount.Email;

                        if (!String.IsNullOrEmpty(ue.UserProfile.GravatarEmail))
                        {
                            email = ue.UserProfile.GravatarEmail;
                        }

                        Image gravatar = null;

                        if (!String.IsNullOrEmpty(email))
                        {
                            gravatar = GravatarManager.GetGravatar(email, ue.Display);
                            // After the first lookup, first becomes false, so later users skip the
                            // fetch and fall through to the disable line.
                            first = false;
                        }

                        // Breaking here leaves the user whose image was found, and all users after
                        // it, unchanged.
                        if (null != gravatar)
                            break;
                    }

                    ue.DisableUserGravatar = true;
                }
            }

           SimpleArrayModel newModel = new SimpleArrayModel();
           // Each UserEntity is wrapped in a UserEntityModel inside a BindingNode;
           // SelectedUserEntity unwraps the same two layers.
           newModel.InsertObjects(users.Select(x => new BindingNode(new UserEntityModel(x))).ToArray());

            // Update the selection index to keep the selection
            if (ListModel != null)
            {
                // Detaches from the old model before it is replaced, so a selection change on the
                // discarded model no longer reaches this controller.
                ListModel.OnSelectionChange -= this.OnSelectionChange;
                ((BaseArrayModel)newModel).SelectionIndexes = ((BaseArrayModel)ListModel).SelectionIndexes;
            }

            // The array controller's selection is read before ListModel is replaced and reapplied
            // afterwards, so the same row positions stay selected.
            NSIndexSet selection = null;

            if(arrayList != null)
                selection  = arrayList.SelectionIndexes;

            this.ListModel = newModel;
            this.ListModel.OnSelectionChange += this.OnSelectionChange;

            if(selection != null)
                arrayList.SelectionIndexes = selection;

            // Each DataPropertyName is a key path starting at UserEntityModel.UserEntity; the
            // image column is 20 wide and the text columns are 190 each.
            this.ColumnBindings = new ColumnBinding[]{
                new ImageColumnBinding(){Name = "imgName", HeaderText = string.Empty, DataPropertyName = "UserEntity.UserSecurity.ShowingImage", Width=20},
                new ColumnBinding(){Name = "tbcLogin", HeaderText = UIResources.gbLogin, DataPropertyName = "UserEntity.UserAccount.Login", Width = 190},
                new ColumnBinding(){Name = "tbcName", HeaderText = UIResources.gbName, DataPropertyName = "UserEntity.UserProfile.Name", Width = 190},
                new ColumnBinding(){Name = "tbcEmail", HeaderText = UIResources.gbEmail, DataPropertyName = "UserEntity.UserAccount.Email", Width = 190},
                new ColumnBinding(){Name = "tbcAuthenticationType", HeaderText = UIResources.gbAuthenticationType, DataPropertyName = "UserEntity.UserSecurity.DisplayServerUserType", Width = 190},
                new ColumnBinding(){Name = "tbcUserType", HeaderText = UIResources.gbUserType, DataPropertyName = "UserEntity.UserSecurity.DisplayUserType", Width = 190},
            };

            // Recomputes the menu flags because the selected user object is new after the rebuild.
            this.UpdateCanProperties();
        }

        /// <summary>
        /// Both flags require a selected user whose server user type is not assumed, and that is
        /// either a SqlServer user or an Integrated user whose custom security has
        /// IntegratedSecurity off. Change password also requires
        /// SecurityManager.IsResetPasswordAllowed.
        /// </summary>
        private void UpdateCanProperties()
        {
            UserEntity user = SelectedUserEntity;

            // The && chain stops at a null user, so GetCustomSecurityObject is only called when a
            // user is selected.
            this.CanRenameLogin = user != null && !user.UserSecurity.IsServerUserTypeAssumed &&
                                                    (user.UserSecurity.ServerUserType == ServerUserType.SqlServer ||
                                                        (user.UserSecurity.ServerUserType == ServerUserType.Integrated && !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity));


            this.CanChangePassword = user != null && SecurityManager.IsResetPasswordAllowed &&
                                                     !user.UserSecurity.IsServerUserTypeAssumed &&
                                                     (user.UserSecurity.ServerUserType == ServerUserType.SqlServer ||
                                                        (user.UserSecurity.ServerUserType == ServerUserType.Integrated && 
                                                            !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity));
        }

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }

        /// <summary>
        /// Disposes each outlet and nulls it; the null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        /// <summary>
        /// Gives the base controller the array controller and table view from this tab's own
        /// outlets.
        /// </summary>
        protected override NSArrayController arrayList
        {
            get
            {
                return acList;
            }
        }

        protected override NSTableView tableViewList
        {
            get
            {
                return tvList;
            }
        }
        
        /// <summary>
        /// Hides the base View with a typed one; the cast throws if the loaded view is not a
        /// SecurityManagementUsersTabView.
        /// </summary>
        public new SecurityManagementUsersTabView View
        {
            get
            {
                return (SecurityManagementUsersTabView)base.View;
            }
        }

        /// <summary>
        /// Backing field for the key-value-observed canChangePassword key.
        /// </summary>
        private bool canChangePassword;

        /// <summary>
        /// Exported under the key name that the Hidden binding observes. The setter's
        /// WillChangeValue and DidChangeValue calls are what make the bound menu item update;
        /// assigning the field directly would leave the item's visibility stale.
        /// </summary>
        [Export("canChangePassword")]
        private bool CanChangePassword
        {
            get
            {
                return this.canChangePassword;
            }

            set
            {
                this.WillChangeValue("canChangePassword");
                this.canChangePassword = value;
                this.DidChangeValue("canChangePassword");
            }
        }


        /// <summary>
        /// Backing field for the key-value-observed canRenameLogin key.
        /// </summary>
        private bool canRenameLogin;

        /// <summary>
        /// Same key-value-observing pattern as CanChangePassword, observed by the rename menu
        /// item's Hidden binding.
        /// </summary>
        [Export("canRenameLogin")]
        private bool CanRenameLogin
        {
            get
            {
                return this.canRenameLogin;
            }

            set
            {
                this.WillChangeValue("canRenameLogin");
                this.canRenameLogin = value;
                this.DidChangeValue("canRenameLogin");
            }
        }

        /// <summary>
        /// Returns the user of the first selected row only, and null when there is no controller,
        /// an empty selection, or an object that is not a BindingNode holding a UserEntityModel.
        /// </summary>
        private UserEntity SelectedUserEntity
        {
            get
            {
                if (arrayList == null)
                {
                    return null;
                }

                object[] listSelection = arrayList.SelectedObjects;
                if (listSelection == null || listSelection.Length == 0)
                {
                    return null;
                }

                BindingNode element = listSelection[0] as BindingNode;
                if (element == null)
                {
                    return null;
                }

                UserEntityModel uem = element.ContentObject as UserEntityModel;
                if (uem == null)
                {
                    return null;
                }

                return uem.UserEntity;
            }
        }

        /// <summary>
        /// Maps the save outcome to its side effects. Error shows a message and returns false,
        /// Inserted logs an addition and Updated logs an edit. Any other value returns true without
        /// logging.
        /// </summary>
        private bool PersistData(UserEntity user, SaveDataRowResult saveResult)
        {
            //update data in DB
            switch (saveResult)
            {
                case SaveDataRowResult.Error:
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveUser, null, null);
                    return false;

                case SaveDataRowResult.Inserted:
                    SecurityManager.LogUserAdded(user, null);
                    break;

                case SaveDataRowResult.Updated:
                    SecurityManager.LogUserEdited(user);
                    break;
            }

            return true;
        }

        #region Actions

        /// <summary>
        /// Callback of button to add user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddUser(object sender, EventArgs e)
        {
            // Adding is refused before any dialog opens when the user limit is reached or the data
            // source has expired.
            if (SecurityManager.IsMaximumUserReached)
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.YouHaveReachedTheMaximumUserCount);
                return;
            }

            if (SecurityManager.IsDataSourceExpired)
            {
                // The answer to the expired-subscription message does not change the outcome: the
                // method returns either way.
                bool ret = Kernel.UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            // Show dialog for info of the user to be added
            UserEntity ue = UserEntity.Create();
            
            // The first user template supplies the defaults for a new user; a blank
            // UserInfoTemplate is used when none is defined.
            var ute = ConnectionManager.DataSourceSettings.UserTemplatesArray.FirstOrDefault();
            if (ute == null)
                ute = new UserInfoTemplate();

            // Works on the result of Clone when the template has custom security, rather than on
            // the template's own object.
            var customSecurity = new CustomSecurity();
            if (ute.CustomSecurity != null)
                customSecurity = ute.CustomSecurity.Clone();

                // Manage grants add, delete, edit and move rights and allows adding in the root.
                // Administrator only sets IsAdministrator. View leaves the defaults from
                // UserEntity.Create.
                switch (ute.UserType)
                {
                    case UserType.Manage:
                        ue.UserSecurity.CanAdd = true;
                        ue.UserSecurity.CanDelete = true;
                        ue.UserSecurity.CanEdit = true;
                        customSecurity.DenyAddInRoot = false;
                        customSecurity.CanMove = true;
                        break;
                    case UserType.Administrator:
                        ue.UserSecurity.IsAdministrator = true;
                        break;
                    case UserType.View:
                        break;
                }

            // The custom security is stored on the user as XML.
            ue.UserSecurity.CustomSecurity = customSecurity.ToXml();
            ue.UserSecurity.UserLicenceType = ute.UserLicenceType;

            SaveDataRowResult saveResult = SaveDataRowResult.Error;

            UserInfoViewController controller = new UserInfoViewController(new UserEntityModel(ue), SecurityManager,
                true);

            // The sheet is shown again with the same controller after each failed save, so the
            // entered values stay for correction. Cancel leaves without saving, and after the loop
            // saveResult is never Error.
            while (saveResult == SaveDataRowResult.Error)
            {
                // Display the dialog
                if (DialogHelper.RunSheetForController(controller, View.Window) == DialogResult.Cancel)
                {
                    return;
                }

                saveResult = SecurityManager.SaveUser(controller.Model.UserEntity, false, controller.Password,
                    new SaveUserInfoAdvancedCustomData(controller.CreateSQLServerLogin, controller.IntegratedSecurity),
                    controller.UserGroupInfos, SaveUserElement.All);
            }

            // Two-factor settings are saved only after the user row itself has saved.
            if (SecurityManager.IsTwoFactorSupported)
            {
                if (saveResult != SaveDataRowResult.Error)
                {
                    if (!controller.SaveTwoFactor())
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveTwoFactor, null, null);
                    }
                }
            }

            // Save and log the information
            bool saveStatus = this.PersistData(ue, saveResult);
            
            this.RefreshDataList(true);
        }

        /// <summary>
        /// Callback of button to delete user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteUser(object sender, EventArgs e)
        {
            // Nothing happens without a selected user.
            UserEntity ue = SelectedUserEntity;
            if (ue == null)
            {
                return;
            }

            string question = string.Format(MsgResources.DoYouReallyWantToDeleteTheUserX, ue.UserSecurity.Name);

            // Passes false as the second argument, and any answer other than Yes cancels the
            // delete.
            if (Kernel.UIService.ShowYesNoQuestionMessage(question, false) != DialogResult.Yes)
            {
                return;
            }

            // Delete the user
            if (SecurityManager.DeleteUser(ue))
            {
                // User deleted informaiton for the log
                SecurityManager.LogUserDeleted(ue);
            }

            this.RefreshDataList(true);
        }

        /// <summary>
        /// Callback of button to refresh user list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            // Need to update user list
            this.RefreshDataList(true);
        }

        /// <summary>
        /// Reads SelectedUserEntity directly with no null check; the menu item is enabled only when
        /// the array controller reports a selection. The dialog is told whether the user is a
        /// SqlServer user.
        /// </summary>
        private void OnChangePassword(object sender, EventArgs e)
        {
            ResetPasswordViewController dlg = new ResetPasswordViewController(SelectedUserEntity.UserSecurity.ServerUserType == ServerUserType.SqlServer);

            // Display the dialog
            if (DialogHelper.RunSheetForController(dlg) == DialogResult.OK)
            {
                // The selection is read again here, so it is the selected row at this point that
                // receives the new password.
                if (!SecurityManager.ResetPassword(SelectedUserEntity, dlg.Password))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToChangeTheUserPassword, false);
                }
            }
        }

        /// <summary>
        /// Edits a clone, so the entity shown in the list is untouched if the dialog is cancelled;
        /// the refresh at the end replaces the list anyway.
        /// </summary>
        private void OnEditUser(object sender, EventArgs e)
        {
            UserEntity ue = SelectedUserEntity;
            if (ue == null)
            {
                return;
            }

            // To ensure that a cancel in the dialog doesn't modify the user.
            ue = (UserEntity)ue.Clone();

            Guid id = ue.UserSecurity.ID;

            UserInfoViewController controller = new UserInfoViewController(new UserEntityModel(ue), SecurityManager, false);
            // Show edit dialog
            if (DialogHelper.RunSheetForController(controller, this.View.Window) == DialogResult.Cancel)
            {
                return;
            }

            // Save and log the information
            SaveDataRowResult saveResult = this.SecurityManager.SaveUser(ue, true, null, new SaveUserInfoAdvancedCustomData(controller.CreateSQLServerLogin, controller.IntegratedSecurity),
                controller.UserGroupInfos, SaveUserElement.All);

            if (SecurityManager.IsTwoFactorSupported)
            {
                if (saveResult != SaveDataRowResult.Error)
                {
                    if (!controller.SaveTwoFactor())
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveTwoFactor, null, null);
                    }
                }
            }

            // Unlike the add path, an Error result reaches PersistData here, which shows the save
            // error message.
            bool saveStatus = this.PersistData(ue, saveResult);

            // Want to refresh user list
            this.RefreshDataList(true);
        }

        /// <summary>
        /// Opens the rename sheet for the selected user; the list is not refreshed here.
        /// </summary>
        private void OnMnuRenameLoginClick(object sender, EventArgs e)
        {
            UserEntity ue = SelectedUserEntity;

            RenameUserViewController dlg = new RenameUserViewController(ue, SecurityManager);
            DialogResult result = DialogHelper.RunSheetForController(dlg);
        }

        #endregion

        /// <summary>
        /// The base release runs first. When it returns false, this method returns false and leaves
        /// the double-click handler attached.
        /// </summary>
        public override bool Release()
        {
            if(!base.Release())
            {
                return false;
            }

            if (tvList != null)
            {
                // Detaches the handler attached in AwakeFromNib so the table no longer calls into
                // this controller.
                tvList.DoubleClick -= this.OnEditUser;
            }

            return true;
        }
    }
}
