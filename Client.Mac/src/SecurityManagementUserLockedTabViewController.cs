/*
 * Lists the users SecurityManager reports as locked and unlocks the selected ones. RefreshDataList
 * fetches the names, wraps each in a UserEntity, UserEntityModel and BindingNode, and installs the
 * resulting SimpleArrayModel as ListModel while keeping the previous selection and defining one
 * name column. The Unlock action gathers every selected row, asks for confirmation, calls
 * SecurityManager.UnlockUsers and reloads. The Refresh action reloads after clearing the
 * connection cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityManagementUserLockedTabViewController : BaseSecurityManagementViewController
	{
        /// <summary>
        /// Names from the last RefreshDataList call, replaced as a whole on each reload.
        /// </summary>
        List<string> _usersLocked = new List<string>();

		#region Constructors

		// Called when created from unmanaged code
		public SecurityManagementUserLockedTabViewController(IntPtr handle) : base(handle)
		{
        }
        
		// Called when created directly from a XIB file
        [Export("initWithCoder:")]
		public SecurityManagementUserLockedTabViewController(NSCoder coder) : base(coder)
		{
        }

        public SecurityManagementUserLockedTabViewController(SecurityManagementViewController parent) : base("SecurityManagementUserLockedTab", NSBundle.MainBundle, parent)
		{
        }

		#endregion

		//strongly typed view accessor
        public new SecurityManagementUserLockedTabView View
		{
			get
			{
				return (SecurityManagementUserLockedTabView)base.View;
			}
		}

        /// <summary>
        /// Hand the designer outlets to the base class through its arrayList and tableViewList
        /// members.
        /// </summary>
        protected override NSArrayController arrayList => acList;
        protected override NSTableView tableViewList => tvList;

        /// <summary>
        /// Yields the user of the first selected row. It is null when there is no controller or no
        /// selection, or when that row is not a BindingNode holding a UserEntityModel.
        /// </summary>
        UserEntity SelectedUser
        {
            get
            {
                if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
                {
                    return null;
                }

                BindingNode node = arrayList.SelectedObjects[0] as BindingNode;

                if (node == null)
                {
                    return null;
                }

                UserEntityModel userEntityModel = node.ContentObject as UserEntityModel;

                if (userEntityModel == null)
                {
                    return null;
                }

                return userEntityModel.UserEntity;
            }
        }

        public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			this.abActions.AddActionButton (this.UnlockUsers, Resources.UnlockTemplate, UIResources.butUnlockUser);
            this.abActions.AddActionButton(this.Refresh, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

			// Rows sort by the Username key in ascending order, and the first row starts selected.
			arrayList.SortDescriptors = new []{new NSSortDescriptor ("Username", true)};
            arrayList.SelectionIndex = 0;
        }

        #region Events

        public void OnSelectionChange(object sender, EventArgs args)
		{
            SelectionChange();
        }

        #endregion

        public override void RefreshDataList(bool forceRefresh)
        {
            // A forced refresh clears the ConnectionManager cache before the locked users are
            // fetched.
            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            this._usersLocked = SecurityManager.GetUsersLocked().ToList();

            var simpleArrayModel = new SimpleArrayModel();

            // Each stub entity carries only the name, set on its UserSecurity part.
            foreach (var name in this._usersLocked)
            {
                var user = new UserEntity();
                user.UserSecurity = new UserSecurityEntity();
                user.UserSecurity.Name = name;

                uint index = simpleArrayModel.InsertObject(new BindingNode(new UserEntityModel(user)));
            }

            // Unhooks the handler from the old model before it is dropped and copies the old
            // model's selection indexes to the new model.
            if (this.ListModel != null)
            {
                this.ListModel.OnSelectionChange -= this.OnSelectionChange;
                simpleArrayModel.SelectionIndexes = this.ListModel.SelectionIndexes;
            }

	        // The array controller's selection is captured before ListModel is replaced and put
	        // back on acList afterwards, so the selected rows survive the reload; when there is no
	        // controller, the ?. gives null and nothing is restored.
	        var selectionIndexes = arrayList?.SelectionIndexes;
	        
            this.ListModel = simpleArrayModel;
            
            this.ListModel.OnSelectionChange += this.OnSelectionChange;

            if (selectionIndexes != null)
            {
                acList.SelectionIndexes = selectionIndexes;
            }

            // A single column bound to each row's ObjectValue, with width 500.
            this.ColumnBindings = new []
            {
	            new ColumnBinding
	            {
		            Name = NameColumn,
		            HeaderText = UIResources.gbName,
		            DataPropertyName = NSBindingNameKeyForConstant.ObjectValue,
		            Width = 500
	            },
			};

			this.SelectionChange();
		}

        void SelectionChange()
        {
            UserEntity user = this.SelectedUser;

            if (user == null)
            {
                return;
            }
        }

        void Refresh (object sender, EventArgs e)
        {
            this.RefreshDataList(true);
        }

        void UnlockUsers (object sender, EventArgs e)
        {
            // Does nothing unless a usable first selection exists.
            if (this.SelectedUser == null)
			{
				return;
			}

            List<string> usersToBeUnlocked = new List<string>();

            // Collects the Display text of every selected row, not just the first. Example: with
            // two rows selected, two names go to UnlockUsers in one call.
            foreach (BindingNode nbr in this.acList.SelectedObjects)
            {
                UserEntityModel userEntityModel = nbr.GetContentObject<UserEntityModel>();
                usersToBeUnlocked.Add(userEntityModel.Display);
            }

            // Only a Yes answer proceeds. The error message appears only for
            // FailedDuplicationConstraint, and the list is reloaded in either case.
            if (MessageBox.Question(MsgResources.AreYouSureYouWantToUnlockTheSelectedUsers, false) == System.Windows.Forms.DialogResult.Yes) 
            {
                if (SecurityManager.UnlockUsers(usersToBeUnlocked.ToArray()) == SaveDataRowResult.FailedDuplicationConstraint)
                {
					MessageBox.Error(MsgResources.SomeUsersCantBeUnlock, null, null);
                }

                this.RefreshDataList(true);
            }
        }
    }
}
