/*
 * Shows the security roles in a table and runs the add, edit, delete, assign and refresh actions
 * on them. AwakeFromNib wires the action bar buttons and the table double-click to the handlers.
 * Each handler reads the first selected row through SelectedRoleEntity, runs a sheet dialog or an
 * alert, saves or deletes through SecurityManager, and then calls RefreshDataList to rebuild the
 * list. RefreshDataList replaces ListModel with a freshly loaded model and keeps the selection by
 * row index. Release removes the double-click subscription made in AwakeFromNib.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;

// ReSharper disable InconsistentNaming

namespace Daldevel.RemoteDesktopManager

{

    [Register("SecurityManagementRolesTabViewController")]
    public class SecurityManagementRolesTabViewController : BaseSecurityManagementViewController
    {
        public SecurityManagementRolesTabViewController (IntPtr handle)
			: base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementRolesTabViewController (NSCoder coder)
			: base (coder)
        {
        }

        /// <summary>
        /// Loads the SecurityManagementRolesTabView nib from the main bundle and passes parent to
        /// the base; the handlers later call Parent.RefreshData after changes.
        /// </summary>
        public SecurityManagementRolesTabViewController(SecurityManagementViewController parent)
            : base("SecurityManagementRolesTabView", NSBundle.MainBundle, parent)
        {
        }

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }


        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets ()
        {

            if (this.acList != null) {
                this.acList.Dispose ();
                this.acList = null;
            }
            if (this.tvList != null) {
                this.tvList.Dispose ();
                this.tvList = null;
            }
            if (this.abActions != null) {
                this.abActions.Dispose ();
                this.abActions = null;
            }

        }

        public new SecurityManagementRolesTabView View => (SecurityManagementRolesTabView)base.View;
        
        protected override NSArrayController arrayList => acList;
        
        protected override NSTableView tableViewList => tvList;

        /// <summary>
        /// Yields the role behind the first selected row, or null when there is no array
        /// controller, no selection, or the row is not a BindingNode wrapping a RoleEntityModel.
        /// With several rows selected, only the first counts.
        /// </summary>
        RoleEntity SelectedRoleEntity
        {
            get
            {
                if (this.arrayList == null || this.arrayList.SelectedObjects == null || this.arrayList.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var node = this.arrayList.SelectedObjects[0] as BindingNode;

                if (node == null)
                {
                    return null;
                }

                var roleEntityModel = node.ContentObject as RoleEntityModel;

                return roleEntityModel?.RoleEntity;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.tvList.DoubleClick += this.TvList_DoubleClick;

            var buttonAdd = this.abActions.AddActionButton(this.ButAdd_Click, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddRoleInfo);

            // The remove, edit and assign buttons bind their hidden state to the controller's
            // selectedObjects through HasSelectionTransformer, so their visibility follows the
            // selection; add and refresh are not bound.
            this.abActions.AddActionButton(this.ButRemove_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove)
                .Bind(new NSString("hidden"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // Edit reuses the double-click handler, so both paths open the same edit sheet.
            var buttonModify = this.abActions.AddActionButton(this.TvList_DoubleClick, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);

            buttonModify.Bind(new NSString("hidden"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            this.abActions.AddActionButton(this.ButAssignRoles_Click, NSImage.ImageNamed("userAssignRoleLarge"), UIResources.mnuAssignRoles)
                .Bind(new NSString("hidden"), this.acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var buttonRefresh = this.abActions.AddActionButton(this.RefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);            

            // Sorts ascending by the key path UserSecurity.Name, then selects the first row.
            this.arrayList.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("UserSecurity.Name", true) };
            this.arrayList.SelectionIndex = 0;
        }

        public override void RefreshDataList(bool forceRefresh)
        {
            // The ConnectionManager cache is reset only when forceRefresh is true; every handler
            // in this class passes true.
            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            var dataSource = new SimpleArrayModel();

            // Each role is wrapped as BindingNode(RoleEntityModel(role)), the shape that
            // SelectedRoleEntity unwraps.
            dataSource.InsertObjects(this.SecurityManager.GetAllRoles().Select(x => new BindingNode(new RoleEntityModel(x))).ToArray());

            // Carries the selection of the previous model over to the new one; on the first load
            // ListModel is null and nothing is copied.
            if (this.ListModel != null)
            {
                dataSource.SelectionIndexes= this.ListModel.SelectionIndexes;
            }
            
            // Captures the controller's selection before ListModel is replaced and reapplies it
            // afterwards. The indexes are positional: if row 2 was selected and a role sorted
            // before it is deleted, row 2 then shows the next role.
            NSIndexSet index = null; 

            if (this.arrayList != null)
            {
                index = this.arrayList.SelectionIndexes;
            }

            this.ListModel = dataSource;
            
            if (index != null)
            {
                this.arrayList.SelectionIndexes = index;
            }

            // Column bindings are rebuilt on every refresh: a 20-wide image column with an empty
            // header, then name at 190 and description at 300.
            this.ColumnBindings = new ColumnBinding[]
            {
                new ImageColumnBinding{ Name = "fav", HeaderText = String.Empty, DataPropertyName= "Image", Width = 20 },
                new ColumnBinding { Name="name", HeaderText = UIResources.gbName,  DataPropertyName = "Name", Width = 190 },
                new ColumnBinding { Name="Description", HeaderText = UIResources.gbDescription ,DataPropertyName = "Description", Width = 300 },
            };
        }

        #region Overrides

        /// <summary>
        /// If base Release returns false, the handler stays attached and false is passed on;
        /// otherwise the DoubleClick subscription from AwakeFromNib is removed.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.tvList.DoubleClick -= this.TvList_DoubleClick;

            return true;
        }

        #endregion
        
        #region Event Handlers

        void ButAdd_Click(object sender, EventArgs e)
        {
            // With an expired data source, only the subscription message is shown and no dialog
            // opens.
            if (this.SecurityManager.IsDataSourceExpired)
            {
                var notNeeded = Kernel.UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            // The new role starts from RoleEntity.Create(), with a CustomSecurity(false)
            // serialized into UserSecurity.CustomSecurity.
            var ctr = new RoleInfoViewController(new RoleEntityModel(RoleEntity.Create()) { UserSecurity = { CustomSecurity = SerializationManager.SaveObjectToString(new CustomSecurity(false)) } }, this.SecurityManager, true);

            try
            {
                // Cancel returns from inside the try, so the finally still releases the controller
                // but Parent.RefreshData is skipped. A failed save still reaches
                // Parent.RefreshData.
                if (DialogHelper.RunSheetForController(ctr, View.Window) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                // The role is saved together with the controller's UserGroupInfos. Only Success
                // logs the addition and reloads the list with a cache reset.
                if (this.SecurityManager.SaveRole(ctr.Model.RoleEntity, ctr.UserGroupInfos) == SaveDataRowResult.Success)
                {
                    this.SecurityManager.LogRoleAdded(ctr.Model.RoleEntity);
                    this.RefreshDataList(true);
                }
                else
                {
                    var ok = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveRole, false);
                }
            }
            finally
            {
                ctr.Release();
            }

            Parent.RefreshData();
        }

        private void ButAssignRoles_Click(object sender, EventArgs e)
        {
            var roleEntity = this.SelectedRoleEntity;

            if (roleEntity == null)
                return;

            var ctr = new RoleInfoAssignViewController(new RoleEntityModel(roleEntity), this.SecurityManager);

            try
            {
                // Only OK refreshes the parent; the local list is not reloaded here.
                if (DialogHelper.RunSheetForController(ctr, this.View.Window) == System.Windows.Forms.DialogResult.OK)
                {
                    Parent.RefreshData();
                }
            }
            finally
            {
                ctr.Release();
            }
        }

        void ButRemove_Click(object sender, EventArgs e)
        {
            var entity = this.SelectedRoleEntity;
            if (entity == null)
            {
                return;
            }

            // Deletion goes ahead only when the alert returns OK; its message names the role
            // through UserSecurity.Name.
            if (DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Warning, String.Format(MsgResources.DoYouReallyWantToDeleteTheRoleX, entity.UserSecurity.Name), UIResources.butYes) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // A false result from DeleteRole leaves the list unchanged and shows nothing.
            if (this.SecurityManager.DeleteRole(entity))
            {
                this.SecurityManager.LogRoleDeleted(entity);
                this.RefreshDataList(true);
            }
        }
        
        void TvList_DoubleClick(object sender, EventArgs e)
        {
            var roleEntity = this.SelectedRoleEntity;

            if (roleEntity == null)
            {
                return;
            }

            // The sheet edits the object returned by Clone() of the selected role, and the last
            // flag is false where the add path passes true.
            var ctr = new RoleInfoViewController(new RoleEntityModel((RoleEntity)roleEntity.Clone()), this.SecurityManager, false);

            try
            {
                if (DialogHelper.RunSheetForController(ctr, this.View.Window) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                // Only a Success result is logged as an edit and reloads the list. Any other
                // result shows the save error.
                if (this.SecurityManager.SaveRole(ctr.Model.RoleEntity, ctr.UserGroupInfos) == SaveDataRowResult.Success)
                {
                    this.SecurityManager.LogRoleEdited(ctr.Model.RoleEntity);
                    this.RefreshDataList(true);
                }
                else
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveRole, false);
                }
            }
            finally
            {
                // Release runs on every exit from the try, including cancel and failed saves.
                var ok = ctr.Release();
            }
        }

        void RefreshClick(object sender, EventArgs e)
        {
            // The refresh button always forces a cache reset before reloading.
            this.RefreshDataList(true);
        }

        #endregion
        
    }
}
