/*
 * A Builder-loaded panel edits one PermissionSet through a name entry and nineteen check buttons,
 * one per permission flag. LoadOptions copies a set into the controls, and SaveToPermissionSet
 * copies them back only when CanSave passes. Each check button toggle and OnNameChanged call
 * SetControlState, and the constructor also calls it once after setup. ReadOnly is fixed at
 * construction and blocks saving through CanSave.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views.Controls
{

    public partial class PermissionSetDetailsView : Box
    {
        /// <summary>
        /// Set only in the constructor; when true, CanSave returns false, so SaveToPermissionSet
        /// never writes.
        /// </summary>
        public readonly bool ReadOnly;

        /// <summary>
        /// Filled by builder.Autoconnect from the builder object of the same name.
        /// </summary>
        [Builder.Object]
        private readonly CheckButton chkView;
        [Builder.Object]
        private readonly CheckButton chkAdd;
        [Builder.Object]
        private readonly CheckButton chkEdit;
        [Builder.Object]
        private readonly CheckButton chkDelete;
        [Builder.Object]
        private readonly CheckButton chkMove;
        [Builder.Object]
        private readonly CheckButton chkViewPassword;
        [Builder.Object]
        private readonly CheckButton chkViewSensitive;
        [Builder.Object]
        private readonly CheckButton chkExecute;
        [Builder.Object]
        private readonly CheckButton chkEditPermissions;
        [Builder.Object]
        private readonly CheckButton chkEntryHistory;
        [Builder.Object]
        private readonly CheckButton chkPasswordHistory;
        [Builder.Object]
        private readonly CheckButton chkAttachments;
        [Builder.Object]
        private readonly CheckButton chkEditAttachments;
        [Builder.Object]
        private readonly CheckButton chkHandbook;
        [Builder.Object]
        private readonly CheckButton chkEditHandbook;
        [Builder.Object]
        private readonly CheckButton chkDeleteHandbook;
        [Builder.Object]
        private readonly CheckButton chkEditAsset;
        [Builder.Object]
        private readonly CheckButton chkRemoteTools;
        [Builder.Object]
        private readonly CheckButton chkInventory;
        [Builder.Object]
        private readonly Entry txtName;
        [Builder.Object]
        private readonly Grid gridName;

        /// <summary>
        /// Holds at most one handler; see ControlStatesCallback.
        /// </summary>
        private Action controlStatesCallback;
        
        /// <summary>
        /// With no arguments the view has no set and is read-only; each instance gets its own new
        /// Builder.
        /// </summary>
        public PermissionSetDetailsView(PermissionSet permissionSet = null, bool isReadOnly = true) : this(permissionSet, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Holds every permission check button. CanSave uses it to require at least one active
        /// permission, and the constructor uses it to attach the toggle handler.
        /// </summary>
        readonly List<CheckButton> checkButtons = new List<CheckButton>();

        PermissionSetDetailsView(PermissionSet permissionSet,  bool isReadOnly, Builder builder) : base(builder.GetRawOwnedObject("PermissionSetDetailsView"))
        {
            // Autoconnect must run first, since it fills the Builder.Object fields that every
            // later step reads.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            ReadOnly = isReadOnly;

            this.CurrentPermissionSet = permissionSet;
            // Loading happens before the toggle handlers are attached, so setting the initial
            // states does not call SetControlState once per button.
            this.LoadOptions(this.CurrentPermissionSet);
            
            this.checkButtons.Add(this.chkView);
            this.checkButtons.Add(this.chkAdd);
            this.checkButtons.Add(this.chkEdit);
            this.checkButtons.Add(this.chkDelete);
            this.checkButtons.Add(this.chkMove);
            this.checkButtons.Add(this.chkViewPassword);
            this.checkButtons.Add(this.chkViewSensitive);
            this.checkButtons.Add(this.chkExecute);
            this.checkButtons.Add(this.chkEditPermissions);
            this.checkButtons.Add(this.chkEntryHistory);
            this.checkButtons.Add(this.chkPasswordHistory);
            this.checkButtons.Add(this.chkAttachments);
            this.checkButtons.Add(this.chkEditAttachments);
            this.checkButtons.Add(this.chkHandbook);
            this.checkButtons.Add(this.chkEditHandbook);
            this.checkButtons.Add(this.chkDeleteHandbook);
            this.checkButtons.Add(this.chkEditAsset);
            this.checkButtons.Add(this.chkRemoteTools);
            this.checkButtons.Add(this.chkInventory);

            foreach (var btn in this.checkButtons)
            {
                // After this point each toggle calls SetControlState, whether it comes from the
                // user or from a later LoadOptions call.
                btn.Toggled += (sender, args) => this.SetControlState();
            }
            
            // We customize how the label are displayed for some permission.
            this.CustomTranslate();
            
            // Runs once here because the toggles made by the earlier LoadOptions fired no
            // handlers.
            this.SetControlState();
        }
        
        
        /// <summary>
        /// Replaced by LoadOptions and SaveToPermissionSet. It stays null when the view was built
        /// without a set and nothing has been loaded or saved since.
        /// </summary>
        public PermissionSet CurrentPermissionSet { get; private set; }
        
        /// <summary>
        /// Reads the entry live, so it can differ from CurrentPermissionSet.Name until
        /// SaveToPermissionSet runs.
        /// </summary>
        public string PermissionSetName => this.txtName.Text;

        
        /// <summary>
        /// Adding a handler replaces any earlier one, and removing clears it whatever handler is
        /// passed, so only the last subscriber is kept.
        /// </summary>
        public event Action ControlStatesCallback
        {
            add => this.controlStatesCallback = value;
            remove => this.controlStatesCallback = null;
        }

        /// <summary>
        /// Saving needs an editable view, a non-empty name and at least one checked permission. For
        /// example, a named set with all nineteen boxes cleared cannot be saved.
        /// </summary>
        public bool CanSave()
        {
            return !this.ReadOnly && !string.IsNullOrEmpty(this.txtName.Text) && this.checkButtons.Exists(button => button.Active);
        }
        
        public void LoadOptions(PermissionSet permissionSet)
        {
            // A null set leaves both the controls and CurrentPermissionSet unchanged.
            if (permissionSet == null)
                return;

            CurrentPermissionSet = permissionSet;

            this.txtName.Text = permissionSet.Name;
            this.chkView.Active = permissionSet.View;
            this.chkAdd.Active = permissionSet.Add;
            this.chkEdit.Active = permissionSet.Edit;
            this.chkDelete.Active = permissionSet.Delete;
            this.chkMove.Active = permissionSet.Move;
            this.chkViewPassword.Active = permissionSet.ViewPassword;
            this.chkViewSensitive.Active = permissionSet.ViewSensitiveInformation;
            this.chkExecute.Active = permissionSet.Execute;
            this.chkEditPermissions.Active = permissionSet.EditSecurity;
            this.chkEntryHistory.Active = permissionSet.ConnectionHistory;
            this.chkPasswordHistory.Active = permissionSet.PasswordHistory;
            this.chkAttachments.Active = permissionSet.Attachment;
            this.chkEditAttachments.Active = permissionSet.EditAttachment;
            this.chkHandbook.Active = permissionSet.Handbook;
            this.chkEditHandbook.Active = permissionSet.EditHandbook;
            this.chkDeleteHandbook.Active = permissionSet.DeleteHandbook;
            this.chkEditAsset.Active = permissionSet.EditInformation;
            this.chkRemoteTools.Active = permissionSet.RemoteTools;
            this.chkInventory.Active = permissionSet.Inventory;
        }

        /// <summary>
        /// Returns false and writes nothing when CanSave fails. Otherwise the passed set becomes
        /// CurrentPermissionSet and receives the name and every flag.
        /// </summary>
        public bool SaveToPermissionSet(PermissionSet permissionSet)
        {
            if (!this.CanSave())
                return false;

            CurrentPermissionSet = permissionSet;

            // Some controls map to differently named properties, for example chkEntryHistory to
            // ConnectionHistory and chkEditAsset to EditInformation.
            permissionSet.Name = this.txtName.Text;
            permissionSet.View = this.chkView.Active;
            permissionSet.Add = this.chkAdd.Active;
            permissionSet.Edit = this.chkEdit.Active;
            permissionSet.Delete = this.chkDelete.Active;
            permissionSet.Move = this.chkMove.Active;
            permissionSet.ViewPassword = this.chkViewPassword.Active;
            permissionSet.ViewSensitiveInformation = this.chkViewSensitive.Active;
            permissionSet.Execute = this.chkExecute.Active;
            permissionSet.EditSecurity = this.chkEditPermissions.Active;
            permissionSet.ConnectionHistory = this.chkEntryHistory.Active;
            permissionSet.PasswordHistory = this.chkPasswordHistory.Active;
            permissionSet.Attachment = this.chkAttachments.Active;
            permissionSet.EditAttachment = this.chkEditAttachments.Active;

            permissionSet.Handbook = this.chkHandbook.Active;
            permissionSet.DeleteHandbook = this.chkDeleteHandbook.Active;
            permissionSet.EditHandbook = this.chkEditHandbook.Active;
            permissionSet.EditInformation = this.chkEditAsset.Active;
            permissionSet.RemoteTools = this.chkRemoteTools.Active;
            permissionSet.Inventory = this.chkInventory.Active;
          

            return true;
        }

        /// <summary>
        /// Replaces the labels set by BuilderHelper.Translate with the localized names of
        /// SecurityRoleRight values. Some controls map to differently named rights:
        /// chkEditPermissions shows ManagePermissions and chkEditAttachments shows AddAttachments.
        /// </summary>
        void CustomTranslate()
        {
            this.chkView.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewConnection);
            this.chkAdd.Label = LocalizationManager.GetEnumText(SecurityRoleRight.AddConnection);
            this.chkEdit.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditConnection);
            this.chkDelete.Label = LocalizationManager.GetEnumText(SecurityRoleRight.DeleteConnection);
            
            this.chkMove.Label = LocalizationManager.GetEnumText(SecurityRoleRight.MoveConnection);
            this.chkViewPassword.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword);
            this.chkViewSensitive.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitiveProperties);
            this.chkExecute.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteConnection);
            
            this.chkEditPermissions.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ManagePermissions);
            this.chkEntryHistory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EntryHistory);
            this.chkPasswordHistory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.PasswordHistory);
            this.chkAttachments.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewAttachments);
         
            this.chkEditAttachments.Label = LocalizationManager.GetEnumText(SecurityRoleRight.AddAttachments);
            this.chkHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewHandbook);
            this.chkEditHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.AddHandbook);
            this.chkDeleteHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbook);
            this.chkEditAsset.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditInformation);
            this.chkRemoteTools.Label = LocalizationManager.GetEnumText(SecurityRoleRight.RemoteTools);
            this.chkInventory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Inventory);
        }

        /// <summary>
        /// Keeps control states in step with the name, which CanSave also checks.
        /// </summary>
        private void OnNameChanged(object sender, EventArgs args)
        {
            this.SetControlState();
        }

        /// <summary>
        /// Enables the given check button only when the view is not read-only.
        /// </summary>
        private void boi(CheckButton button)
        {
            button.Sensitive = !this.ReadOnly;
        }
    }
}
