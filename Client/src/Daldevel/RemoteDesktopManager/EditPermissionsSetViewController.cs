/*
 * Builds a dialog for editing one permission set: a name field and grouped checkboxes for each
 * right, all bound by key-value binding to a model that wraps the set. The constructor wraps the
 * set in a PermissionSetModel and keeps the other sets for comparison. LoadView builds the
 * controls and binds them through the exported permissionsSet key. The Select All and Unselect All
 * buttons write every right on the model at once. OnBeforeOKClick refuses to close while the name
 * matches another set, and the edited set is read back through Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class EditPermissionsSetViewController : BaseViewController
    {
        /// <summary>
        /// Holds the other sets, without the one being edited, against which the name is checked
        /// for duplicates. It stays null when the view is built by the handle or coder
        /// constructors.
        /// </summary>
        private readonly PermissionSet[] currentPermissionSets;
        private readonly Client.Scaffolds.PermissionSetModel permissionSet;
        /// <summary>
        /// The buttons are created with the instance so AdditionalDialogControls can hand them out
        /// at any time. Their title, style and handler are only set in LoadView.
        /// </summary>
        private readonly NSButton butSelectAll = new NSButton();
        private readonly NSButton butUnSelectAll = new NSButton();

        public EditPermissionsSetViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }
        [Foundation.Export("initWithCoder:")]
        public EditPermissionsSetViewController(Foundation.NSCoder coder) : base (coder) { }

        public EditPermissionsSetViewController(Managers.ConnectionEngine engine, PermissionSet permissionSet, PermissionSet[] currentPermissionSets) : base(engine, string.Empty, Foundation.NSBundle.MainBundle)
        {
            this.permissionSet = new Client.Scaffolds.PermissionSetModel(engine, permissionSet);
            // Filtering by ID keeps the edited set from clashing with itself, so saving it under
            // its unchanged name passes the duplicate check. A null array throws here, from Where.
            this.currentPermissionSets = currentPermissionSets.Where(set => set.ID != permissionSet.ID).ToArray();
        }

        /// <summary>
        /// Hands the two buttons to the base dialog, with Unselect All first in the order returned.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { butUnSelectAll, butSelectAll };
        public PermissionSet Set => PermissionSetModel.PermissionSet;

        /// <summary>
        /// The export makes this private property reachable by key-value coding as permissionsSet.
        /// Every binding key path in LoadView starts from that key, so renaming the export breaks
        /// them all.
        /// </summary>
        [Foundation.Export("permissionsSet")]
        private Client.Scaffolds.PermissionSetModel PermissionSetModel => permissionSet;

        public override void LoadView()
        {
            // Runs first so that View exists before the header and grid are embedded in it.
            base.LoadView();
            butUnSelectAll.Title = UIResources.butUnselectAll;
            butUnSelectAll.BezelStyle = NSBezelStyle.Rounded;
            butUnSelectAll.Bordered = true;
            butUnSelectAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butUnSelectAll.SetButtonType(NSButtonType.MomentaryPushIn);
            butUnSelectAll.Activated += this.butUnSelectAll_Activated;

            butSelectAll.Title = UIResources.lblSelectAll;
            butSelectAll.BezelStyle = NSBezelStyle.Rounded;
            butSelectAll.Bordered = true;
            butSelectAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butSelectAll.SetButtonType(NSButtonType.MomentaryPushIn);
            butSelectAll.Activated += this.butSelectAll_Activated;

            var header = new Client.HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.gbEditPermissionSet;
            header.Image = ImageResources.DashboardUsersLarge;
            header.EmbedUnder(View);

            var grid = new UIGrid.UIGrid(Class.Name);

            var mainBox = grid.CreateBox(false);

            var txtName = new UITextFieldCell(250);
            // Edits in the field are written to the model's name, which OnBeforeOKClick later
            // compares against the other sets.
            txtName.NativeTextField.Bind(new NSString("value"), this, new NSString("self.permissionsSet.name"), null);
            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblName, 150, true), txtName);

            var indicative = grid.CreateBox(UIResources.lblGeneral);

            // Each checkbox's value is bound to one boolean right on the model, so checking it
            // writes that right directly. SetAllValue writes the same rights.
            var rdRightMainView = new UICheckBoxCell(BusinessResources.SecurityRoleRight_View, 200);
            rdRightMainView.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.view"), null);

            var rdRightMainAdd = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Add, 200);
            rdRightMainAdd.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.add"), null);

            var rdRightMainEdit = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Edit, 200);
            rdRightMainEdit.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.edit"), null);

            // Rows hold up to three checkboxes, and each box groups related rights under its
            // title.
            indicative.CreateCheckboxRow(rdRightMainView, rdRightMainAdd, rdRightMainEdit);

            var rdRightMainDelete = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Delete, 200);
            rdRightMainDelete.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.permissionSetDelete"), null);

            var rdRightMainMove = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Move, 200);
            rdRightMainMove.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.move"), null);

            var rdRightMainViewPassword = new UICheckBoxCell(BusinessResources.SecurityRoleRight_ViewPassword, 200);
            rdRightMainViewPassword.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.viewPassword"), null);

            indicative.CreateCheckboxRow(rdRightMainDelete, rdRightMainMove, rdRightMainViewPassword);

            var rdRightMainViewsensibleInfo = new UICheckBoxCell(BusinessResources.SecurityRoleRight_ViewSensitiveInformation, 200);
            rdRightMainViewsensibleInfo.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.viewSensitiveInformation"), null);

            var checkboxRightMainExecute = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Execute, 200);
            checkboxRightMainExecute.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.execute"), null);

            indicative.CreateCheckboxRow(rdRightMainViewsensibleInfo, checkboxRightMainExecute);

            var security = grid.CreateBox(UIResources.lblSecurity);

            var rdRightMainEditSecurity = new UICheckBoxCell(BusinessResources.SecurityRoleRight_EditSecurity, 200);
            rdRightMainEditSecurity.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.editSecurity"), null);

            var rdRightMainConnectionHistory = new UICheckBoxCell(BusinessResources.SecurityRoleRight_ConnectionHistory, 200);
            rdRightMainConnectionHistory.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.connectionHistory"), null);

            var rdRightMainPasswordHistory = new UICheckBoxCell(BusinessResources.SecurityRoleRight_PasswordHistory, 200);
            rdRightMainPasswordHistory.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.passwordHistory"), null);

            security.CreateCheckboxRow(rdRightMainEditSecurity, rdRightMainConnectionHistory, rdRightMainPasswordHistory);

            var doc = grid.CreateBox(UIResources.lblAttachments);

            var rdAttachMainView = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Attachment, 200);
            rdAttachMainView.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.attachment"), null);

            var rdAttachMainEdit = new UICheckBoxCell(BusinessResources.SecurityRoleRight_EditAttachment, 200);
            rdAttachMainEdit.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.editAttachment"), null);

            doc.CreateCheckboxRow(rdAttachMainView, rdAttachMainEdit);

            var documentation = grid.CreateBox(UIResources.lblDocumentation);

            var rdRightMainHandbook = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Handbook, 200);
            rdRightMainHandbook.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.handbook"), null);

            var rdRightMainEditHandBook = new UICheckBoxCell(BusinessResources.SecurityRoleRight_EditHandbook, 200);
            rdRightMainEditHandBook.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.editHandbook"), null);

            var rdRightMainDeleteHandBook = new UICheckBoxCell(BusinessResources.SecurityRoleRight_DeleteHandbook, 200);
            rdRightMainDeleteHandBook.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.deleteHandbook"), null);

            documentation.CreateCheckboxRow(rdRightMainHandbook, rdRightMainEditHandBook, rdRightMainDeleteHandBook);

            var more = grid.CreateBox(UIResources.lblMore);

            var rdRightMainEditInformation = new UICheckBoxCell(BusinessResources.SecurityRoleRight_EditInformation, 200);
            rdRightMainEditInformation.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.editInformation"), null);

            var rdRightMainRemoteTools = new UICheckBoxCell(BusinessResources.SecurityRoleRight_RemoteTools, 200);
            rdRightMainRemoteTools.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.remoteTools"), null);

            var rdRightMainInventory = new UICheckBoxCell(BusinessResources.SecurityRoleRight_Inventory, 200);
            rdRightMainInventory.NativeButton.Bind(new NSString("value"), this, new NSString("self.permissionsSet.inventory"), null);

            more.CreateCheckboxRow(rdRightMainEditInformation, rdRightMainRemoteTools, rdRightMainInventory);

            // The grid is placed below the header that was embedded earlier, which is why the
            // header must exist first.
            grid.EmbedUnder(View, header);

            var gridSize = grid.GetMinimumSize(false, false);
            // The width is fixed at 600 while the height follows the grid's content. For example,
            // a grid whose minimum height is 400 gives a preferred size of 600 by 475.
            View.PreferredSize = new CGSize(600, gridSize.Height  + 75);
        }

        /// <summary>
        /// Runs the base checks first and stops if they fail. Otherwise it rejects a name already
        /// used by another set.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Names compare ignoring case under the invariant culture. With an existing set named
            // Admins, typing admins counts one match and blocks OK. A null list counts as zero
            // matches and lets the dialog close.
            if ((this.currentPermissionSets?.Count(p => string.Equals(p.Name, this.permissionSet.Name, StringComparison.InvariantCultureIgnoreCase)) ?? 0) > 0)
            {
                // Returning false right after the error keeps the dialog open so the name can be
                // changed.
                Kernel.UIService.ShowErrorMessage(MsgResources.ThisNameAlreadyExists, false);
                return false;
            }

            return true;
        }

        private void butSelectAll_Activated(object sender, EventArgs e)
        {
            this.SetAllValue(true);
        }

        private void butUnSelectAll_Activated(object sender, EventArgs e)
        {
            this.SetAllValue(false);
        }

        /// <summary>
        /// Writes one value to every right on the model and leaves the name untouched. The
        /// checkboxes are bound to these properties, so no control is changed directly and the
        /// display follows through the bindings. A right added to the form must also be added here
        /// for the buttons to cover it.
        /// </summary>
        private void SetAllValue(bool state)
        {
            this.PermissionSetModel.View = state;
            this.PermissionSetModel.Add = state;
            this.PermissionSetModel.Edit = state;
            this.PermissionSetModel.Delete = state;
            this.PermissionSetModel.Move = state;
            this.PermissionSetModel.ViewPassword = state;
            this.PermissionSetModel.ViewSensitiveInformation = state;
            this.PermissionSetModel.Execute = state;
            this.PermissionSetModel.EditSecurity = state;
            this.PermissionSetModel.ConnectionHistory = state;
            this.PermissionSetModel.PasswordHistory = state;
            this.PermissionSetModel.Attachment = state;
            this.PermissionSetModel.EditAttachment = state;
            this.PermissionSetModel.Handbook = state;
            this.PermissionSetModel.EditHandbook = state;
            this.PermissionSetModel.DeleteHandbook = state;
            this.PermissionSetModel.EditInformation = state;
            this.PermissionSetModel.RemoteTools = state;
            this.PermissionSetModel.Inventory = state;
        }
    }
}
