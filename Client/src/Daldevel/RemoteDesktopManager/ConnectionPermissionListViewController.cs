/*
 * Edits which security roles get each connection right for one connection, and runs inside a tab
 * of the connection editor. When the nib loads, AwakeFromNib binds each permission editor outlet
 * to one SecurityRoleRight, loads its current value and adds it to the editors list. Validation,
 * saving and batch grants all walk that list. Two key-value observed flags, canBatchEdit and
 * viewPasswordEnabled, enable or disable the editors through Cocoa bindings. canBatchEdit is
 * recomputed whenever the model's Security.RoleOverrides changes. The Grant Access sheet returns
 * rights and roles, which are sent to the matching editors.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppKit;
using CoreGraphics;
using Daldevel.Messaging;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so the nib can create it
    /// and connect the outlets and actions declared below.
    /// </summary>
    [Register ("ConnectionPermissionListViewController")]
    public class ConnectionPermissionListViewController : BaseConnectionViewController
    {
        #region Inner Classes

        /// <summary>
        /// Holds the result of the batch permissions sheet: the rights to change and the roles to
        /// apply to each of them.
        /// </summary>
        public class BatchPermissionEdit
        {
            public BatchPermissionEdit()
            {

            }

            public SecurityRoleRight[] Rights { get; set; }
            public string[] Roles { get; set; }
        }

        #endregion

        #region Member

        /// <summary>
        /// Backing field for the key-value observed CanBatchEdit property. Assign it only through
        /// that property, or bound editors are not notified.
        /// </summary>
        private bool canBatchEdit;
        private bool viewPasswordEnabled;

        /// <summary>
        /// Every editor registered by EditoInit, in AwakeFromNib order. OnBeforeOKClick, Save and
        /// GetPermissionEditor search only this list, so an editor that is never registered is
        /// neither validated nor saved.
        /// </summary>
        readonly List<PermissionEditorView> editors = new List<PermissionEditorView> ();

        #endregion

        #region Outlets

        [Outlet]
        NSBox boxPermission { get; set; }

        [Outlet]
        NSPopUpButton pbPermission { get; set; }

        [Outlet]
        PermissionEditorView peAdd { get; set; }

        [Outlet]
        NSLayoutConstraint peAddBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peAttachment { get; set; }

        [Outlet]
        NSLayoutConstraint peAttachmentBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peConnectionHistory { get; set; }

        [Outlet]
        PermissionEditorView peDelete { get; set; }

        [Outlet]
        PermissionEditorView peEdit { get; set; }

        [Outlet]
        PermissionEditorView peEditAttachment { get; set; }

        [Outlet]
        NSLayoutConstraint peEditBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peEditHandbook { get; set; }

        [Outlet]
        PermissionEditorView peEditSecurity { get; set; }

        [Outlet]
        NSLayoutConstraint peEditSecurityBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peExecute { get; set; }

        [Outlet]
        PermissionEditorView peInventory { get; set; }

        [Outlet]
        PermissionEditorView peRemoteTools { get; set; }

        [Outlet]
        NSLayoutConstraint peRemoteToolsBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peView { get; set; }

        /// <summary>
        /// Removed, together with peAddBottomConstraint, when the Add editor is hidden for
        /// connection types other than Group and External.
        /// </summary>
        [Outlet]
        NSLayoutConstraint peViewBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peViewHandbook { get; set; }

        [Outlet]
        PermissionEditorView peViewPassword { get; set; }

        [Outlet]
        NSLayoutConstraint peViewPasswordBottomConstraint { get; set; }

        [Outlet]
        PermissionEditorView peViewPasswordHistory { get; set; }

        [Outlet]
        NSLayoutConstraint peViewPasswordHistoryBottomConstraint { get; set; }

        [Outlet]
        NSLayoutConstraint peViewTopConstraint { get; set; }

        [Outlet]
        NSTabViewItem tpGeneral { get; set; }

        /// <summary>
        /// Disposes each native outlet wrapper and sets it to null. A second call then skips
        /// outlets that were already released.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (boxPermission != null) {
                boxPermission.Dispose ();
                boxPermission = null;
            }

            if (pbPermission != null) {
                pbPermission.Dispose ();
                pbPermission = null;
            }

            if (peAdd != null) {
                peAdd.Dispose ();
                peAdd = null;
            }

            if (peAddBottomConstraint != null) {
                peAddBottomConstraint.Dispose ();
                peAddBottomConstraint = null;
            }

            if (peAttachment != null) {
                peAttachment.Dispose ();
                peAttachment = null;
            }

            if (peAttachmentBottomConstraint != null) {
                peAttachmentBottomConstraint.Dispose ();
                peAttachmentBottomConstraint = null;
            }

            if (peConnectionHistory != null) {
                peConnectionHistory.Dispose ();
                peConnectionHistory = null;
            }

            if (peDelete != null) {
                peDelete.Dispose ();
                peDelete = null;
            }

            if (peEdit != null) {
                peEdit.Dispose ();
                peEdit = null;
            }

            if (peEditAttachment != null) {
                peEditAttachment.Dispose ();
                peEditAttachment = null;
            }

            if (peEditBottomConstraint != null) {
                peEditBottomConstraint.Dispose ();
                peEditBottomConstraint = null;
            }

            if (peEditHandbook != null) {
                peEditHandbook.Dispose ();
                peEditHandbook = null;
            }

            if (peEditSecurity != null) {
                peEditSecurity.Dispose ();
                peEditSecurity = null;
            }

            if (peEditSecurityBottomConstraint != null) {
                peEditSecurityBottomConstraint.Dispose ();
                peEditSecurityBottomConstraint = null;
            }

            if (peExecute != null) {
                peExecute.Dispose ();
                peExecute = null;
            }

            if (peInventory != null) {
                peInventory.Dispose ();
                peInventory = null;
            }

            if (peRemoteTools != null) {
                peRemoteTools.Dispose ();
                peRemoteTools = null;
            }

            if (peRemoteToolsBottomConstraint != null) {
                peRemoteToolsBottomConstraint.Dispose ();
                peRemoteToolsBottomConstraint = null;
            }

            if (peView != null) {
                peView.Dispose ();
                peView = null;
            }

            if (peViewBottomConstraint != null) {
                peViewBottomConstraint.Dispose ();
                peViewBottomConstraint = null;
            }

            if (peViewHandbook != null) {
                peViewHandbook.Dispose ();
                peViewHandbook = null;
            }

            if (peViewPassword != null) {
                peViewPassword.Dispose ();
                peViewPassword = null;
            }

            if (peViewPasswordBottomConstraint != null) {
                peViewPasswordBottomConstraint.Dispose ();
                peViewPasswordBottomConstraint = null;
            }

            if (peViewPasswordHistory != null) {
                peViewPasswordHistory.Dispose ();
                peViewPasswordHistory = null;
            }

            if (peViewPasswordHistoryBottomConstraint != null) {
                peViewPasswordHistoryBottomConstraint.Dispose ();
                peViewPasswordHistoryBottomConstraint = null;
            }

            if (peViewTopConstraint != null) {
                peViewTopConstraint.Dispose ();
                peViewTopConstraint = null;
            }

            if (tpGeneral != null) {
                tpGeneral.Dispose ();
                tpGeneral = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exported so that bindings can read it. The value is computed on every read from the
        /// current connection, and this getter sends no change notification.
        /// </summary>
        [Export ("canEditSecurity")]
        public bool CanEditSecurity
        {
            get
            {
                return SecurityRoleManager.CanEditSecurity (ConnectionModel.Connection);
            }
        }

        [Export ("disablePasswordVariable")]
        public bool DisablePasswordVariable
        {
            get
            {
                return Kernel.ConnectionService.DataSourceSettings.DisablePasswordVariable;
            }
        }

        /// <summary>
        /// The setter sends Will/DidChangeValue around the assignment, so controls bound to
        /// canBatchEdit refresh as soon as it is set.
        /// </summary>
        [Export ("canBatchEdit")]
        bool CanBatchEdit
        {
            get { return canBatchEdit; }
            set
            {
                WillChangeValue("canBatchEdit");
                canBatchEdit = value;
                DidChangeValue("canBatchEdit");
            }
        }

        [Export ("viewPasswordEnabled")]
        bool ViewPasswordEnabled
        {
            get { return viewPasswordEnabled; }
            set
            {
                WillChangeValue("viewPasswordEnabled");
                viewPasswordEnabled = value;
                DidChangeValue("viewPasswordEnabled");
            }
        }


        /// <summary>
        /// Casts the base view. Reading this property throws if the loaded root view is not a
        /// ConnectionPermissionListView.
        /// </summary>
        public new ConnectionPermissionListView View
        {
            get { return (ConnectionPermissionListView)base.View; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Used when the runtime wraps an existing native instance.
        /// </summary>
        public ConnectionPermissionListViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is unarchived from a nib.
        /// </summary>
        [Export ("initWithCoder:")]
        public ConnectionPermissionListViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the ConnectionPermissionListView nib from the main bundle for the given
        /// connection.
        /// </summary>
        public ConnectionPermissionListViewController(Connection connection)
            : base(connection, "ConnectionPermissionListView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Control

        /// <summary>
        /// Shows the batch permissions sheet. If the user cancels, nothing changes. Rights and
        /// Roles are copied before the using block disposes the sheet controller.
        /// </summary>
        [Action ("butGrantAccess_Click:")]
        void butGrantAccess_Click (NSObject sender)
        {
            BatchPermissionEdit e = new BatchPermissionEdit();

            using (var div = new SecurityBatchPermissionsViewController (SecurityManager.DefaultManager))
            {
                var r = DialogHelper.RunSheetForController (div);
                if (r != DialogResult.OK)
                    return;

                e.Rights = div.Rights;
                e.Roles = div.Roles;

                this.BatchPermissionEdition (e);
            }
        }


        #endregion

        #region BaseConnectionViewController

        /// <summary>
        /// The base call must come first so the connection model is ready. After it, each editor is
        /// loaded and bound before the flags and the layout changes that depend on the connection
        /// type are applied.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            EditoInit (this.peView, SecurityRoleRight.ConnectionView);
            EditoInit (this.peAdd, SecurityRoleRight.ConnectionAdd);
            EditoInit (this.peEdit, SecurityRoleRight.ConnectionEdit);
            EditoInit (this.peDelete, SecurityRoleRight.ConnectionDelete);
            EditoInit (this.peViewPassword, SecurityRoleRight.ConnectionRevealPassword);
            EditoInit (this.peExecute, SecurityRoleRight.ConnectionExecute);

            EditoInit (this.peEditSecurity, SecurityRoleRight.ConnectionChangePermission);

            EditoInit (this.peConnectionHistory, SecurityRoleRight.ConnectionHistory);
            EditoInit (this.peViewPasswordHistory, SecurityRoleRight.ConnectionHistoryViewPassword);

            EditoInit (this.peAttachment, SecurityRoleRight.ConnectionAttachmentView);
            EditoInit (this.peEditAttachment, SecurityRoleRight.ConnectionAttachmentEdit);

            EditoInit (this.peViewHandbook, SecurityRoleRight.Handbook);
            EditoInit (this.peEditHandbook, SecurityRoleRight.HandbookEdit);

            EditoInit (this.peRemoteTools, SecurityRoleRight.RemoteTools);

            EditoInit (this.peInventory, SecurityRoleRight.ConnectionInventoryView);

            // Each flag compares the connection's type with one ConnectionType. Only the flags
            // used below have any effect.
            var isGroup = this.ConnectionModel.Connection.ConnectionType == ConnectionType.Group;
            var isCredentialEntry = this.ConnectionModel.Connection.ConnectionType == ConnectionType.CredentialEntry;
            var isMacro = this.ConnectionModel.Connection.ConnectionType == ConnectionType.Macro;
            var internalConnection = this.ConnectionModel.Connection.ConnectionType == ConnectionType.Shortcut;
            var external = this.ConnectionModel.Connection.ConnectionType == ConnectionType.External;
            var credentials = this.ConnectionModel.Connection.ConnectionType == ConnectionType.Credential;
            var documentsLink = this.ConnectionModel.Connection.ConnectionType == ConnectionType.Document;
            var dataEntry = this.ConnectionModel.Connection.ConnectionType == ConnectionType.DataEntry;
            // True when CreatedBy is null or empty.
            bool isCreator = String.IsNullOrEmpty(this.ConnectionModel.Connection.CreatedBy);


            // Binds the reveal-password editor's canEditSecurity to this controller's
            // viewPasswordEnabled, so that editor follows the flag computed next.
            this.peViewPassword.Bind(new NSString("canEditSecurity"), this, "viewPasswordEnabled", ObjectHelper.NSDictionaryEmpty);

            // Administrators always get true. Other users get the result of AllowRevealPassword,
            // and the result is also true when isCreator holds.
            ViewPasswordEnabled = (SecurityManager.IsAdministrator ? true : SecurityManager.AllowRevealPassword(this.ConnectionModel.Connection, false)) || isCreator;

            // Recomputes canBatchEdit each time the model's role overrides change; see
            // PropertyChanged.
            ObservingHandler.StartObserving(ConnectionModel, "Security.RoleOverrides", NSKeyValueObservingOptions.New, PropertyChanged);

            // Sets the initial value, because the observer only reacts to later changes.
            this.CanBatchEdit = CanBatchEditMethod();

            // Hides the Add editor for every type except Group and External. Its two bottom
            // constraints are removed before the new one is added, so that no layout rule still
            // refers to the hidden gap.
            if (!isGroup && !external)
            {
                this.peAdd.Hidden = true;

                this.tpGeneral.View.RemoveConstraint(this.peViewBottomConstraint);
                this.tpGeneral.View.RemoveConstraint(this.peAddBottomConstraint);
                // Pins peEdit's top edge 8 points below peView's bottom edge (multiplier 1,
                // constant 8), which closes the space the Add editor used to fill.
                var constraint = NSLayoutConstraint.Create(peEdit, NSLayoutAttribute.Top, NSLayoutRelation.Equal, peView,
                                                            NSLayoutAttribute.Bottom, 1, 8);
                this.tpGeneral.View.AddConstraint(constraint);

            }

            // Credential entries, macros, shortcuts, credentials, documents and data entries get
            // no Remote Tools or Inventory permission editors.
            if (isCredentialEntry || isMacro || internalConnection || credentials || documentsLink || dataEntry)
            {
                this.peRemoteTools.Hidden = true;
                this.peInventory.Hidden = true;
            }
        }

        public override void CalculatePreferredSize()
        {
        }

        /// <summary>
        /// Checks the editors in registration order and stops at the first one whose controls
        /// cannot be saved. With an empty list it returns true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            foreach (var edit in this.editors)
            {
                if (!edit.CanSaveFromControls())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each editor's permission into the connection. It does not call
        /// CanSaveFromControls itself.
        /// </summary>
        public void Save()
        {
            foreach (var edit in this.editors)
            {
                edit.SavePermission(this.ConnectionModel.Connection);
            }
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
        }
        #endregion

        /// <summary>
        /// Returns without changes when be is null or has no rights or no roles. Otherwise each
        /// right is sent to its editor. For example, Rights {ConnectionView, Handbook} with Roles
        /// {"A"} call BatchEdit(["A"]) on peView and on peViewHandbook. Rights that have no
        /// registered editor are skipped.
        /// </summary>
        private void BatchPermissionEdition(BatchPermissionEdit be)
        {
            if (be == null || be.Rights.IsNullOrEmpty() || be.Roles.IsNullOrEmpty())
                return;

            var @override = this.ConnectionModel.Connection.Security.RoleOverride;
            foreach (var right in be.Rights)
            {
                var pee = GetPermissionEditor(right);

                if (pee != null)
                {
                    pee.BatchEdit(be.Roles);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first editor with a matching RoleRight. It returns null
        /// when none matches, including before AwakeFromNib has filled the list.
        /// </summary>
        private PermissionEditorView GetPermissionEditor(SecurityRoleRight right)
        {
            foreach (var v in this.editors)
            {
                if (v.RoleRight == right)
                {
                    return v;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the right before LoadPermission so the editor loads the value for that right. The
        /// editor is added to the list last, after its bindings are in place.
        /// </summary>
        private void EditoInit(PermissionEditorView pev, SecurityRoleRight right)
        {
            pev.RoleRight = right;
            pev.LoadPermission(ConnectionModel.Connection, false);

            // Links the editor's state to canBatchEdit, so any change to CanBatchEdit reaches
            // every registered editor through bindings.
            pev.Bind(new NSString("EffectiveIEnabled"), this, "canBatchEdit", ObjectHelper.NSDictionaryEmpty);
            pev.Bind(new NSString("ObjectValue"), this, "CodedPermission", ObjectHelper.NSDictionaryEmpty);
            pev.Bind(new NSString("Enabled"), ConnectionModel, "EffectiveIEnabled", ObjectHelper.NSDictionaryEmpty);
            this.editors.Add(pev);
        }

        /// <summary>
        /// The observer callback ignores the key path and the change details and simply recomputes
        /// the flag.
        /// </summary>
        private void PropertyChanged(string keyPath, NSObject @object, NSDictionary change)
        {
            CanBatchEdit = CanBatchEditMethod();
        }



        /// <summary>
        /// True only when the user can edit security on this connection and the model uses a custom
        /// role override. Either condition being false turns batch editing off.
        /// </summary>
        private bool CanBatchEditMethod()
        {
            if (CanEditSecurity)
            {
                return ConnectionModel.IsCustomSecurityRoleOverride;
            }

            return false;
        }
    }
}
