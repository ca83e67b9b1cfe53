/*
 * Shows a directory user's account name, common name, distinguished name, disabled flag and
 * must-change-password flag, plus a list of all its attributes. The constructor reads a fresh copy
 * of the user from the server, and LoadDataInControls fills the form from it. On OK,
 * SaveModification compares both checkboxes with that same copy. It queues a modification only
 * where a checkbox differs from the stored value and sends all of them in one request. Activating
 * an attribute row hands off to the attribute list and property editor shared with
 * ActiveDirectoryObjectPropertiesWindow.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

using GLib;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory
{
    /// <summary>
    /// Shows a user's name, status flags and all attributes, and writes only changed flags on OK.
    /// </summary>
    public class ActiveDirectoryUserPropertiesWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtCommonName;
        [UI] private readonly Entry txtAccountName;
        [UI] private readonly Entry txtDistinguishedName;
        [UI] private readonly CheckButton chkDisabled;
        [UI] private readonly CheckButton chkMustChangePasswordAtNextLogon;
        [UI] private readonly TreeView tvAttributes;

        /// <summary>
        /// Holds the copy read in the constructor, or null when that read found nothing;
        /// SaveModification checks for null before using it.
        /// </summary>
        private readonly LDAPEntry activeDirectoryUser;
        private readonly LDAPConnection ldapConnection;

        public ActiveDirectoryUserPropertiesWindow(LDAPEntry activeDirectoryUser, LDAPConnection ldapConnection) : this(activeDirectoryUser, ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        private ActiveDirectoryUserPropertiesWindow(LDAPEntry activeDirectoryUser, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject("ActiveDirectoryUserPropertiesWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.ldapConnection = ldapConnection;
            // Re-reads the entry so the form shows current server values; if it is gone, the
            // controls stay empty and saving does nothing.
            this.activeDirectoryUser = ldapConnection.GetEntry(activeDirectoryUser.DistinguishedName);

            if (this.activeDirectoryUser == null)
            {
                return;
            }

            this.LoadDataInControls();
        }

        private void LoadDataInControls()
        {
            this.txtAccountName.Text = this.activeDirectoryUser.Properties["samAccountName"][0].StringValue;
            this.txtCommonName.Text = this.activeDirectoryUser.Properties["cn"][0].StringValue;
            this.txtDistinguishedName.Text = this.activeDirectoryUser.DistinguishedName;
            this.chkDisabled.Active = this.activeDirectoryUser.IsDisabled;
            // The box is checked only when pwdLastSet is exactly the string "0"; any other stored
            // value leaves it unchecked.
            this.chkMustChangePasswordAtNextLogon.Active = this.activeDirectoryUser.Properties["pwdLastSet"][0].StringValue == "0";

            // Both the attribute list and its row editor come from
            // ActiveDirectoryObjectPropertiesWindow, so this dialog shows and edits attributes the
            // same way that window does.
            ActiveDirectoryObjectPropertiesWindow.LoadAttributesListView(this.tvAttributes, this.activeDirectoryUser, this.ldapConnection);
        }

        private void SaveModification()
        {
            if (this.activeDirectoryUser == null)
            {
                return;
            }

            List<LDAPModification> activeDirectoryModifications = new List<LDAPModification>();
            // The baseline is the copy read when the dialog opened, and the value written back is
            // derived from it.
            var originalUserAccountControl = uint.Parse(this.activeDirectoryUser.Properties["userAccountControl"][0].StringValue);
            uint userAccountControl = originalUserAccountControl;
            if (this.chkDisabled.Active)
            {
                // Only the disabled bit is changed; every other userAccountControl flag is kept as
                // read.
                userAccountControl |= LDAPEntry.AccountDisabled;
            }
            else
            {
                userAccountControl &= ~LDAPEntry.AccountDisabled;
            }

            // Equal values mean the checkbox already matched the stored state, for example checked
            // on an already disabled account, so nothing is queued for userAccountControl.
            if (originalUserAccountControl != userAccountControl)
            {
                activeDirectoryModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "userAccountControl", Values = new[] { userAccountControl.ToString() } });
            }

            // pwdLastSet accepts only "0" to force a change at next logon or "-1" to set it to the
            // current time, so unchecking writes "-1".
            if (this.chkMustChangePasswordAtNextLogon.Active && this.activeDirectoryUser.Properties["pwdLastSet"][0].StringValue != "0")
            {
                // For example, checking the box on an account whose pwdLastSet holds anything but
                // "0" queues a replace with "0".
                activeDirectoryModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "pwdLastSet", Values = new[] { "0" } });
            }
            else if (!this.chkMustChangePasswordAtNextLogon.Active && this.activeDirectoryUser.Properties["pwdLastSet"][0].StringValue == "0")
            {
                // This branch runs only when the box was cleared on an account that currently
                // stores "0".
                activeDirectoryModifications.Add(new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = "pwdLastSet", Values = new[] { "-1" } });
            }

            // Nothing changed, so no request is sent and no progress indicator is shown.
            if (activeDirectoryModifications.Count <= 0)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Saving);
            try
            {
                // All changes go in a single modify request.
                LDAPResult ldapResult = this.ldapConnection.ModifyEntry(this.activeDirectoryUser.DistinguishedName, activeDirectoryModifications.ToArray());
                // A failed request is only reported; the checkboxes keep the values the user
                // chose.
                if (ldapResult.ResultCode != (uint)LDAPResultCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        private void OnAttributeActivated(object sender, RowActivatedArgs args)
        {
            // Works from the tree view's current selection through the shared helper; the row path
            // in args is not used.
            ActiveDirectoryObjectPropertiesWindow.OpenPropertyEditor(this.tvAttributes, this.activeDirectoryUser, this.ldapConnection);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Errors are shown as messages inside SaveModification, and nothing is returned here
            // to stop or change the OK handling.
            this.SaveModification();
        }
    }
}
