/*
 * Shows and edits a single connection's security permissions, with one PermissionEditorView for
 * each SecurityRoleRight. AwakeFromNib gives each editor its right and loads its state from
 * ConnectionModel.Connection. It binds each editor to this controller and to the model, then
 * records it in PermissionEditorViews, which validation, saving and batch editing all walk. The
 * layout then changes with the connection type, and a key-value observer on
 * ConnectionModel.Connection keeps the exported canBatchEdit flag current. The grant-access button
 * runs a sheet, and the rights and roles chosen there are pushed into the matching editors, while
 * OnBeforeOKClick checks every editor and Save writes them back into the connection.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name is what lets the nib and the Objective-C runtime create and find this
    /// class.
    /// </summary>
    [Register("ConnectionPermissionViewController")]
    public class ConnectionPermissionViewController : BaseConnectionViewController
    {
        /// <summary>
        /// Backing field for the exported canBatchEdit key; it is set only through uix_canBatchEdit
        /// so that observers get change notifications.
        /// </summary>
        private bool canBatchEdit;
        /// <summary>
        /// Backing field for the value bound to the ViewPassword editor; it is set only through
        /// uix_viewPasswordEnabled so the binding sees each change.
        /// </summary>
        private bool viewPasswordEnabled;
        /// <summary>
        /// Filled by SetUpPermissionView in the order AwakeFromNib calls it; while empty,
        /// OnBeforeOKClick returns true, Save writes nothing and FindEditor returns null.
        /// </summary>
        private readonly List<PermissionEditorView> PermissionEditorViews = new List<PermissionEditorView>();

        /// <summary>
        /// Carries the outcome of the grant-access sheet: the rights to change and the roles to
        /// apply to each of them; ApplyBatchPermission ignores it if either array is null or empty.
        /// </summary>
        public class BatchPermissionEdit
        {
            public BatchPermissionEdit()
            {

            }

            public SecurityRoleRight[] Rights { get; set; }

            public string[] Roles { get; set; }
        }


        #region Constructor

        public ConnectionPermissionViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionPermissionViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named by Loc.nibSecurityQuickView in the main bundle, for
        /// the given connection.
        /// </summary>
        public ConnectionPermissionViewController(Connection connection) : base(connection, Loc.nibSecurityQuickView, NSBundle.MainBundle)
        {

        }
        #endregion

        #region Outlets

        [Outlet]
        private NSBox boxPermission { get; set; }

        [Outlet]
        private NSPopUpButton pbPermission { get; set; }

        [Outlet]
        private PermissionEditorView peAdd { get; set; }

        [Outlet]
        private NSLayoutConstraint peAddBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peAttachment { get; set; }

        [Outlet]
        private NSLayoutConstraint peAttachmentBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peConnectionHistory { get; set; }

        [Outlet]
        private PermissionEditorView peDelete { get; set; }

        [Outlet]
        private PermissionEditorView peEdit { get; set; }

        [Outlet]
        private PermissionEditorView peEditAttachment { get; set; }

        [Outlet]
        private NSLayoutConstraint peEditBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peEditHandbook { get; set; }

        [Outlet]
        private PermissionEditorView peEditSecurity { get; set; }

        [Outlet]
        private NSLayoutConstraint peEditSecurityBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peExecute { get; set; }

        [Outlet]
        private PermissionEditorView peInventory { get; set; }

        [Outlet]
        private PermissionEditorView peRemoteTools { get; set; }

        [Outlet]
        private NSLayoutConstraint peRemoteToolsBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peView { get; set; }

        [Outlet]
        private NSLayoutConstraint peViewBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peViewHandbook { get; set; }

        [Outlet]
        private PermissionEditorView peViewPassword { get; set; }

        [Outlet]
        private NSLayoutConstraint peViewPasswordBottomConstraint { get; set; }

        [Outlet]
        private PermissionEditorView peViewPasswordHistory { get; set; }

        [Outlet]
        private NSLayoutConstraint peViewPasswordHistoryBottomConstraint { get; set; }

        [Outlet]
        private NSLayoutConstraint peViewTopConstraint { get; set; }

        [Outlet]
        private NSTabViewItem tpGeneral { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and then nulls it, so a repeated call skips
        /// outlets already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (boxPermission != null)
            {
                boxPermission.Dispose();
                boxPermission = null;
            }

            if (pbPermission != null)
            {
                pbPermission.Dispose();
                pbPermission = null;
            }

            if (peAdd != null)
            {
                peAdd.Dispose();
                peAdd = null;
            }

            if (peAddBottomConstraint != null)
            {
                peAddBottomConstraint.Dispose();
                peAddBottomConstraint = null;
            }

            if (peAttachment != null)
            {
                peAttachment.Dispose();
                peAttachment = null;
            }

            if (peAttachmentBottomConstraint != null)
            {
                peAttachmentBottomConstraint.Dispose();
                peAttachmentBottomConstraint = null;
            }

            if (peConnectionHistory != null)
            {
                peConnectionHistory.Dispose();
                peConnectionHistory = null;
            }

            if (peDelete != null)
            {
                peDelete.Dispose();
                peDelete = null;
            }

            if (peEdit != null)
            {
                peEdit.Dispose();
                peEdit = null;
            }

            if (peEditAttachment != null)
            {
                peEditAttachment.Dispose();
                peEditAttachment = null;
            }

            if (peEditBottomConstraint != null)
            {
                peEditBottomConstraint.Dispose();
                peEditBottomConstraint = null;
            }

            if (peEditHandbook != null)
            {
                peEditHandbook.Dispose();
                peEditHandbook = null;
            }

            if (peEditSecurity != null)
            {
                peEditSecurity.Dispose();
                peEditSecurity = null;
            }

            if (peEditSecurityBottomConstraint != null)
            {
                peEditSecurityBottomConstraint.Dispose();
                peEditSecurityBottomConstraint = null;
            }

            if (peExecute != null)
            {
                peExecute.Dispose();
                peExecute = null;
            }

            if (peInventory != null)
            {
                peInventory.Dispose();
                peInventory = null;
            }

            if (peRemoteTools != null)
            {
                peRemoteTools.Dispose();
                peRemoteTools = null;
            }

            if (peRemoteToolsBottomConstraint != null)
            {
                peRemoteToolsBottomConstraint.Dispose();
                peRemoteToolsBottomConstraint = null;
            }

            if (peView != null)
            {
                peView.Dispose();
                peView = null;
            }

            if (peViewBottomConstraint != null)
            {
                peViewBottomConstraint.Dispose();
                peViewBottomConstraint = null;
            }

            if (peViewHandbook != null)
            {
                peViewHandbook.Dispose();
                peViewHandbook = null;
            }

            if (peViewPassword != null)
            {
                peViewPassword.Dispose();
                peViewPassword = null;
            }

            if (peViewPasswordBottomConstraint != null)
            {
                peViewPasswordBottomConstraint.Dispose();
                peViewPasswordBottomConstraint = null;
            }

            if (peViewPasswordHistory != null)
            {
                peViewPasswordHistory.Dispose();
                peViewPasswordHistory = null;
            }

            if (peViewPasswordHistoryBottomConstraint != null)
            {
                peViewPasswordHistoryBottomConstraint.Dispose();
                peViewPasswordHistoryBottomConstraint = null;
            }

            if (peViewTopConstraint != null)
            {
                peViewTopConstraint.Dispose();
                peViewTopConstraint = null;
            }

            if (tpGeneral != null)
            {
                tpGeneral.Dispose();
                tpGeneral = null;
            }
        }

        #endregion


        #region Properties

        /// <summary>
        /// Evaluated on every read with no caching, so CanBatchEdit always asks the security
        /// service about the connection that is current at that moment.
        /// </summary>
        [Export("canEditSecurity")]
        public bool CanEditSecurity => Kernel.SecurityRoleService.CanEditSecurity(ConnectionModel.Connection);
        

        [Export("disablePasswordVariable")]
        public bool DisablePasswordVariable => Kernel.ConnectionService.DataSourceSettings.DisablePasswordVariable;

        /// <summary>
        /// The cast throws if the base view is not a ConnectionPermissionView.
        /// </summary>
        public ConnectionPermissionView View => (ConnectionPermissionView) base.View;

        #endregion

        #region Fields

        /// <summary>
        /// Exported under the key canBatchEdit so nib bindings can read it; the setter wraps the
        /// write in will/did change calls for that same key.
        /// </summary>
        [Export("canBatchEdit")]
// ReSharper disable once InconsistentNaming
        private bool uix_canBatchEdit
        {
            get
            {
                return canBatchEdit;
            }
            set
            {
                WillChangeValue(nameof(canBatchEdit));
                canBatchEdit = value;
                DidChangeValue(nameof(canBatchEdit));
            }
        }

        /// <summary>
        /// Exported as viewPasswordEnabled; AwakeFromNib binds the ViewPassword editor to it, so
        /// assigning this property updates that editor.
        /// </summary>
        [Export("viewPasswordEnabled")]
        // ReSharper disable once InconsistentNaming
        private bool uix_viewPasswordEnabled
        {
            get
            {
                return viewPasswordEnabled;
            }
            set
            {
                WillChangeValue(Macros.GetPropertyName(nameof(viewPasswordEnabled)));
                viewPasswordEnabled = value;
                DidChangeValue(Macros.GetPropertyName(nameof(viewPasswordEnabled)));
            }
        }

        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // This call order fixes the order of PermissionEditorViews, which sets the order in
            // which OnBeforeOKClick checks editors and stops at the first failure.
            SetUpPermissionView(peView, SecurityRoleRight.View);
            SetUpPermissionView(peAdd, SecurityRoleRight.Add);
            SetUpPermissionView(peEdit, SecurityRoleRight.Edit);
            SetUpPermissionView(peDelete, SecurityRoleRight.Delete);
            SetUpPermissionView(peViewPassword, SecurityRoleRight.ViewPassword);
            SetUpPermissionView(peExecute, SecurityRoleRight.Execute);
            SetUpPermissionView(peEditSecurity, SecurityRoleRight.EditSecurity);
            SetUpPermissionView(peConnectionHistory, SecurityRoleRight.ViewConnectionHistory);
            SetUpPermissionView(peViewPasswordHistory, SecurityRoleRight.ViewPasswordHistory);
            SetUpPermissionView(peAttachment, SecurityRoleRight.ViewAttachment);
            SetUpPermissionView(peEditAttachment, SecurityRoleRight.EditAttachment);
            SetUpPermissionView(peViewHandbook, SecurityRoleRight.ViewHandbook);
            SetUpPermissionView(peEditHandbook, SecurityRoleRight.EditHandbook);
            SetUpPermissionView(peRemoteTools, SecurityRoleRight.ViewRemoteTools);
            SetUpPermissionView(peInventory, SecurityRoleRight.ViewInventory);

            // A connection with a null or empty CreatedBy counts as unrestricted for revealing the
            // password below.
            var isCreatedByEmpty = string.IsNullOrEmpty(ConnectionModel.Connection.CreatedBy);

            // The binding is made before uix_viewPasswordEnabled is assigned, so the change
            // notification from that assignment reaches the editor.
            peViewPassword.Bind(new NSString(nameof(viewPasswordEnabled)), this, Macros.GetPropertyName(() => viewPasswordEnabled),
                                ObjectHelper.NSDictionaryEmpty);

            // Administrators short-circuit the check, so AllowRevealPassword is only called for
            // users who are not administrators.
            var isAdministratorOrAllowRevealPassword = Kernel.SecurityService.IsAdministrator || Kernel.SecurityService.AllowRevealPassword(ConnectionModel.Connection, false);

            // For example, a user who is neither administrator nor allowed to reveal gets false
            // when CreatedBy holds a name, but true when CreatedBy is null or empty.
            uix_viewPasswordEnabled = isAdministratorOrAllowRevealPassword || isCreatedByEmpty;

            // Only later replacements of the Connection object raise this callback, which is why
            // the value is also computed directly on the next line.
            ObservingHandler.StartObserving(ConnectionModel, nameof(ConnectionModel.Connection),
                NSKeyValueObservingOptions.New, ObserveConnectionModelConnection);
            uix_canBatchEdit = CanBatchEdit();

            // For every type other than Group and Meta, the Add editor is hidden. The constraints
            // below View and Add are removed, and Edit's top is pinned to View's bottom with a
            // constant of 8 (multiplier 1), which closes the gap that Add occupied.
            if (ConnectionModel.Connection.ConnectionType != ConnectionType.Group
                && ConnectionModel.Connection.ConnectionType != ConnectionType.Meta)
            {
                peAdd.Hidden = true;
                this.tpGeneral.View.RemoveConstraint(peViewBottomConstraint);
                this.tpGeneral.View.RemoveConstraint(peAddBottomConstraint);
                var bottomMargins = NSLayoutConstraint.Create(peEdit, NSLayoutAttribute.Top, NSLayoutRelation.Equal, peView, NSLayoutAttribute.Bottom, 1, 8);
                this.tpGeneral.View.AddConstraint(bottomMargins);
            }

            // These six types hide the Remote Tools and Inventory editors; unlike the Add case, no
            // constraints are changed for them.
            var isNoConnection = ConnectionModel.Connection.ConnectionType == ConnectionType.Application
                                     || ConnectionModel.Connection.ConnectionType == ConnectionType.External
                                     || ConnectionModel.Connection.ConnectionType == ConnectionType.PuTTY
                                     || ConnectionModel.Connection.ConnectionType == ConnectionType.VMWareWorkstation
                                     || ConnectionModel.Connection.ConnectionType == ConnectionType.Terminal
                                     || ConnectionModel.Connection.ConnectionType == ConnectionType.Macro;

            if (isNoConnection)
            {
                this.peRemoteTools.Hidden = true;
                this.peInventory.Hidden = true;
            }
        }


        public override void CalculatePreferredSize()
        {
        }

        /// <summary>
        /// Returns false at the first editor whose controls cannot be saved, and later editors are
        /// not checked; an empty list yields true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            foreach (var permission in PermissionEditorViews)
            {
                if (!permission.CanSaveFromControls())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes every editor into ConnectionModel.Connection as it is at call time; it does no
        /// validation itself, which is left to OnBeforeOKClick.
        /// </summary>
        public void Save()
        {
            foreach (var perm in PermissionEditorViews)
            {
                perm.SavePermission(this.ConnectionModel.Connection);
            }
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Empty
        }

        /// <summary>
        /// Wired to the butGrantAccess_Click: selector; it builds a BatchPermissionEdit only when
        /// the sheet closes with OK.
        /// </summary>
        [Action("butGrantAccess_Click:")]
        private void GrantAccess_Handler(NSObject sender)
        {
            BatchPermissionEdit edit = new BatchPermissionEdit();

            // The using block disposes the sheet controller on every path, including a cancelled
            // sheet.
            using (SecurityBatchPermissionsViewController controller = new SecurityBatchPermissionsViewController(Daldevel.RemoteDesktopManager.Managers.SecurityManager.DefaultManager))
            {
                // Any result other than OK leaves every editor unchanged.
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }

                edit.Rights = controller.Rights;
                edit.Roles = controller.Roles;

                ApplyBatchPermission(edit);
            }
        }

        /// <summary>
        /// For each chosen right, the editor holding that right receives the full role list. For
        /// example, Rights {View, Edit} with Roles {r1, r2} calls BatchEdit(r1, r2) on peView and
        /// on peEdit. Rights with no editor are skipped silently.
        /// </summary>
        private void ApplyBatchPermission(BatchPermissionEdit editAction)
        {
            if (editAction == null)
            {
                return;
            }

            if (ArrayUtils.IsNullOrEmpty(editAction.Rights) || ArrayUtils.IsNullOrEmpty(editAction.Roles))
            {
                return;
            }

            var oldValue = this.ConnectionModel.Connection.Security.RoleOverride;
            
            foreach (var right in editAction.Rights)
            {
                var peditor = this.FindEditor(right);

                if (peditor != null)
                {
                    peditor.BatchEdit(editAction.Roles);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first editor with a matching RoleRight, or null if none
        /// matches.
        /// </summary>
        private PermissionEditorView FindEditor(SecurityRoleRight right)
        {
            foreach (var peditor in PermissionEditorViews)
            {
                if (peditor.RoleRight == right)
                {
                    return peditor;
                }
            }
            return null;
        }

        #region Private methods
        /// <summary>
        /// Each call appends to PermissionEditorViews, so calling it twice for one editor would
        /// make Save and validation handle that editor twice.
        /// </summary>
        private void SetUpPermissionView(PermissionEditorView permissionView, SecurityRoleRight right)
        {
            // The right must be set before LoadPermission, which reads the connection for that
            // right.
            permissionView.RoleRight = right;
            permissionView.LoadPermission(ConnectionModel.Connection, false);

            // Configuration and CouldBeModeInherited follow this controller, while Enabled follows
            // the model key of the same name as IsCustomSecurityRoleOverride, so the editors are
            // editable only while that value is true.
            permissionView.Bind(new NSString(nameof(PermissionEditorView.Configuration)), this, Macros.GetPropertyName(() => Configuration),
                ObjectHelper.NSDictionaryEmpty);

            permissionView.Bind(new NSString(nameof(PermissionEditorView.CouldBeModeInherited)), this, Macros.GetPropertyName(() => CouldBeModeInherited),
                ObjectHelper.NSDictionaryEmpty);

            permissionView.Bind(new NSString(nameof(PermissionEditorView.Enabled)), ConnectionModel, Macros.GetPropertyName(() => IsCustomSecurityRoleOverride),
                ObjectHelper.NSDictionaryEmpty);

            PermissionEditorViews.Add(permissionView);
        }

        #region Observing
        /// <summary>
        /// Ignores the key, sender and change info, and simply recomputes the flag for the new
        /// connection.
        /// </summary>
        private void ObserveConnectionModelConnection(string key, NSObject newSender, NSDictionary newInfo)
        {
            uix_canBatchEdit = CanBatchEdit();
        }

        /// <summary>
        /// Both conditions must hold: with edit rights but no custom role override the result is
        /// false, and without edit rights it is false whatever the override.
        /// </summary>
        private bool CanBatchEdit()
        {
            if (!CanEditSecurity)
            {
                return false;
            }
            else
            {
                return ConnectionModel.IsCustomSecurityRoleOverride;
            }
        }
        #endregion
        #endregion

    }
}
