/*
 * Edits one PermissionSet through a name entry and nineteen rights check buttons built from a
 * Builder resource. LoadOptions copies a set into the controls, and SaveToPermissionSet copies
 * them back only when CanSave allows it. Every toggle, and OnNameChanged when it runs, calls
 * SetControlState. That method reapplies each button's sensitivity from ReadOnly and calls the one
 * registered callback. CurrentPermissionSet tracks the set last loaded or saved.
 */
using System;
using System.Collections.Generic;
using RdmUI = Client;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI=Gtk.Builder.ObjectAttribute;
using Action = System.Action;

namespace Client.Views.Controls
{
    public partial class PermissionSetDetailsView : Box
    {
        /// <summary>
        /// Filled in the constructor with all nineteen rights buttons. CanSave and SetControlState
        /// both iterate it, so a new right must be added here as well as to LoadOptions,
        /// SaveToPermissionSet and CustomTranslate.
        /// </summary>
        private List<CheckButton> checkButtons = new List<CheckButton>();
        /// <summary>
        /// Fixed at construction. When true, every check button is insensitive and CanSave returns
        /// false.
        /// </summary>
        public readonly bool ReadOnly;

        #region UI Members

        // ReSharper disable UnusedField.Compiler, UnusedField.Local, InconsistentNaming
        [UI]
        readonly CheckButton chkView = null;
        [UI]
        readonly CheckButton chkAdd = null;
        [UI]
        readonly CheckButton chkEdit = null;
        [UI]
        readonly CheckButton chkDelete = null;
        [UI]
        readonly CheckButton chkMove = null;
        [UI]
        readonly CheckButton chkViewPassword = null;
        [UI]
        readonly CheckButton chkViewSensitive = null;
        [UI]
        readonly CheckButton chkExecute = null;
        [UI]
        readonly CheckButton chkEditPermissions = null;
        [UI]
        readonly CheckButton chkEntryHistory = null;
        [UI]
        readonly CheckButton chkPasswordHistory = null;
        [UI]
        readonly CheckButton chkAttachments = null;
        [UI]
        readonly CheckButton chkEditAttachments = null;
        [UI]
        readonly CheckButton chkHandbook = null;
        [UI]
        readonly CheckButton chkEditHandbook = null;
        [UI]
        readonly CheckButton chkDeleteHandbook = null;
        [UI]
        readonly CheckButton chkEditAsset = null;
        [UI]
        readonly CheckButton chkRemoteTools = null;
        [UI]
        readonly CheckButton chkInventory = null;
        [UI]
        readonly Entry txtName = null;
        [UI]
        readonly Grid gridName = null;
        // ReSharper restore UnusedField.Compiler, UnusedField.Local, InconsistentNaming

        #endregion

        public PermissionSetDetailsView(PermissionSet permissionSet = null, bool isReadOnly = true) : this(permissionSet, isReadOnly, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Holds a single handler, not a chain; see ControlStatesCallback.
        /// </summary>
        private event Action controlStatesCallback;

        private PermissionSetDetailsView(PermissionSet permissionSet, bool isReadOnly, Builder builder) : base(builder.GetRawOwnedObject("PermissionSetDetailsView"))
        {
            // Autoconnect fills the [UI] fields, so it must run before anything reads them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.ReadOnly = isReadOnly;
            this.CurrentPermissionSet = permissionSet;
            // Loading happens before the buttons are listed and their Toggled handlers attached,
            // so setting Active here triggers no SetControlState call.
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

            // Each toggle reapplies sensitivity and notifies the callback, so the owner can enable
            // or disable saving as boxes change.
            foreach (CheckButton button in this.checkButtons)
            {
                button.Toggled += (sender, args) =>
                {
                    SetControlState();
                };
            }

            CustomTranslate();

            // Sets the initial sensitivity. The callback is still unset here, so nothing else is
            // notified.
            SetControlState();
        }

        public event Action ControlStatesCallback
        {
            add
            {
                // Adding replaces any earlier handler rather than combining, so only the last
                // subscriber is called. Removing clears it, whatever handler is passed.
                controlStatesCallback = value;
            }

            remove
            {
                controlStatesCallback = null;
            }
        }

        public PermissionSet CurrentPermissionSet { get; private set; }

        public string PermissionSetName
        {
            get
            {
                // Reads the entry live, so it can differ from CurrentPermissionSet.Name until
                // SaveToPermissionSet runs.
                return this.txtName.Text;
            }
        }

        public bool CanSave()
        {
            // Saving needs an editable view, a non-empty name and at least one checked right. A
            // set named "Ops" with every box cleared gives false.
            if (!this.ReadOnly && !string.IsNullOrEmpty(this.txtName.Text))
            {
                return this.checkButtons.Exists(button => button.Active);
            }

            return false;
        }

        public void LoadOptions(PermissionSet permissionSet)
        {
            // Null leaves both the controls and CurrentPermissionSet as they were.
            if (permissionSet == null)
            {
                return;
            }

            this.CurrentPermissionSet = permissionSet;

            // After construction, each Active change fires Toggled, and so SetControlState, once
            // for every button whose state actually changes.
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

        public bool SaveToPermissionSet(PermissionSet permissionSet)
        {
            // On false, the target is left untouched and CurrentPermissionSet does not change.
            if (!this.CanSave())
            {
                return false;
            }

            // From here on, CurrentPermissionSet refers to the caller's object, which is then
            // filled from the controls.
            this.CurrentPermissionSet = permissionSet;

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

        #region Private Methods

        /// <summary>
        /// Labels come from SecurityRoleRight texts, and some names differ: chkView uses ViewLogin,
        /// chkEntryHistory uses SessionHistory and chkEditAsset uses EditInformation.
        /// </summary>
        private void CustomTranslate()
        {
            chkView.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewLogin);
            chkAdd.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Add);
            chkEdit.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Edit);
            chkDelete.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Delete);
            chkMove.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Move);
            chkViewPassword.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword);
            chkViewSensitive.Label = LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitiveInformation);
            chkExecute.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Execute);
            chkEditPermissions.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditPermissions);
            chkEntryHistory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.SessionHistory);
            chkPasswordHistory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.PasswordHistory);
            chkAttachments.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Attachments);
            chkEditAttachments.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditAttachments);
            chkHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Handbook);
            chkEditHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditHandbook);
            chkDeleteHandbook.Label = LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbook);
            chkEditAsset.Label = LocalizationManager.GetEnumText(SecurityRoleRight.EditInformation);
            chkRemoteTools.Label = LocalizationManager.GetEnumText(SecurityRoleRight.RemoteTools);
            chkInventory.Label = LocalizationManager.GetEnumText(SecurityRoleRight.Inventory);
        }

        /// <summary>
        /// Name edits feed the same refresh as toggles, so the owner re-reads CanSave when the name
        /// is cleared or filled.
        /// </summary>
        private void OnNameChanged(object sender, EventArgs args)
        {
            SetControlState();
        }
        #endregion

        /// <summary>
        /// Refreshes each right's sensitivity, then lets the subscriber re-read CanSave.
        /// </summary>
        private void SetControlState()
        {
            this.checkButtons.ForEach(this.UpdateButtonSensitivity);
            this.controlStatesCallback?.Invoke();
        }

        private void UpdateButtonSensitivity(CheckButton button)
        {
            // Every button gets the same value; no right's sensitivity depends on another.
            button.Sensitive = !this.ReadOnly;
        }
    }
}
