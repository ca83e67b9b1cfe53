/*
 * A GTK settings view that edits a connection's IT portal credential settings: host, API key, and
 * either one account or prompting with a list at connect time. The constructor wraps the API key
 * entry, copies the connection's values into the widgets and sets the browse button's state. The
 * browse handler checks the host and key, shows a selection dialog and stores the chosen
 * credential through SelectedAccount, which also updates the account text. SaveInConnection
 * validates and writes the values. The account name and id come from that selection, or fall back
 * to the values already on the connection.
 */
using Client.ConnectionEditors.ConnectionEditorBase;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views.Connections.CredentialSettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(ITPortalCredentialResolverConnectionTypeDescriptor))]
    public class ITPortalCredentialSettingsView : BaseConnectionSettingsView
    {
        #region UI

        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        private readonly PasswordEntry txtApiKey;
        /// <summary>
        /// Null until a browse succeeds in this view; loading fills only the account text, not this
        /// field.
        /// </summary>
        private ITPortalCredential selectedAccount;

        #endregion

        /// <summary>
        /// The setter keeps the account text box in step with the selection by copying its
        /// AccountName.
        /// </summary>
        private ITPortalCredential SelectedAccount
        {
            get => this.selectedAccount;
            set
            {
                this.selectedAccount = value;
                this.txtAccount.Text = this.selectedAccount.AccountName;
            }
        }

        public ITPortalCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            this.txtApiKey = new PasswordEntry(Builder.GetRawOwnedObject("txtApiKey"));
            LoadDataInControls();
            SetControlState();
        }

        /// <summary>
        /// The checks run in this order: API key, host, account. isSave is false for browsing,
        /// which skips the account check because browsing picks the account.
        /// </summary>
        private bool CanSaveFromControls(bool isSave)
        {
            if (string.IsNullOrEmpty(this.txtApiKey.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheAPIKeyIsRequired, this.txtApiKey);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtHost.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return false;
            }

            // The account check reads the text box, so a name loaded from the connection passes
            // without a new browse.
            if (!this.chkAlwaysPromptWithList.Active & isSave && string.IsNullOrEmpty(this.txtAccount.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.AccountIsRequired, this.txtAccount);
                return false;
            }

            return true;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSaveFromControls(true))
            {
                return false;
            }

            connectionToSave.Credentials.ITPortalApiKey = this.txtApiKey.Password;
            connectionToSave.Credentials.ITPortalHost = this.txtHost.Text;
            // Prompt mode clears the name. Otherwise a browse result wins; without one, the value
            // already stored on this.Connection is kept. The id on the next line follows the same
            // order.
            connectionToSave.Credentials.ITPortalAccountName = this.chkAlwaysPromptWithList.Active ? string.Empty : this.selectedAccount?.AccountName ?? this.Connection.Credentials.ITPortalAccountName;
            connectionToSave.Credentials.ITPortalAccountID = this.chkAlwaysPromptWithList.Active ? string.Empty : this.selectedAccount?.AccountID ?? this.Connection.Credentials.ITPortalAccountID;
            connectionToSave.Credentials.ITPortalAlwaysPromptPasswordWithList = this.chkAlwaysPromptWithList.Active;

            return true;
        }

        private void LoadDataInControls()
        {
            this.txtHost.Text = this.Connection.Credentials.ITPortalHost;
            this.txtApiKey.Password = this.Connection.Credentials.ITPortalApiKey;
            this.txtAccount.Text = this.Connection.Credentials.ITPortalAccountName;
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.ITPortalAlwaysPromptPasswordWithList;
        }

        private void SetControlState()
        {
            // Only the browse button follows the checkbox; the account text box's sensitivity is
            // not changed here.
            this.butBrowse.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        #region Event Handler

        private void OnClickedBrowseAccount(object sender, EventArgs args)
        {
            if (!CanSaveFromControls(false))
            {
                return;
            }
            try
            {
                // The dialog receives the unsaved key and host typed in this view.
                ISelectITPortalEntryResult account = Kernel.UIService.ShowSelectITPortalEntry(this.txtApiKey.Password, this.txtHost.Text);
                if (account.Canceled)
                {
                    return;
                }
                SelectedAccount = account.ITPortalCredential;
            }
            catch (Exception ex)
            {
                // Failures in the dialog are logged silently, with no message shown, and the
                // previous selection stays in place.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }
        
        private void OnToggledAlwaysPromptWithList(object sender, EventArgs args)
        {
            this.SetControlState();
        }

        #endregion
    }
}
