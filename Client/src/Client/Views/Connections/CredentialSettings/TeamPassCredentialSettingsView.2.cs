/*
 * Edits a connection's credentials that come from a TeamPass server: host, API key, username and
 * the account to use. LoadSettings fills the widgets when the view is built. SaveInConnection
 * checks the required values in turn, warns about the first missing one, and otherwise writes
 * every value back. The toggle handlers enable or disable the browse button and the
 * account-settings widgets, and the browse handler asks the server for an account and keeps its
 * name and id.
 */
using System;
using Client.Decorations;
using Client.Shortcuts;
using Client.Shortcuts.Keys;
using Client.Utils;
using Client.Views.Connections.Common;
using Client.Views.Controls;
using Daldevel.CSharpExtensions;
using Daldevel.GtkExtensions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using Core;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(TeamPassCredentialResolverConnectionTypeDescriptor))]
    public class TeamPassCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets

        [UI] private readonly Entry txtHost;
        [UI] private readonly CheckButton chkUsePersonalCredentials;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtAccount;
        [UI] private readonly Entry txtAccountID;
        [UI] private readonly Button butBrowseAccount;
        [UI] private readonly CheckButton chkPromptList;
        [UI] private readonly SizeGroup sgAccountSettings;
        private readonly PasswordEntry txtKey;

        #endregion

        public TeamPassCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butKeyVisibility"));
            // The key entry is paired with the builder's butKeyVisibility button and tied to the
            // connection through TouchConnection.
            this.txtKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtKey"), this.Builder.GetObject("butKeyVisibility") as Button) { TouchConnection = this.Connection };

            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The checks run in order; the first failure warns and returns false before anything
            // is written to connectionToSave.
            if (string.IsNullOrEmpty(this.txtHost.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // The API key is required only when personal credentials are not used, while the
            // username is always required.
            if (!this.chkUsePersonalCredentials.Active && string.IsNullOrEmpty(this.txtKey.Password))
            {
                UIManager.ShowWarningMessage(MsgResources.TheAPIKeyIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // An account is needed unless a list is to be shown on every connection.
            if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.txtAccount.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            // With the prompt-with-list option, the account name and id boxes are cleared before
            // saving, so both are stored empty.
            if (this.chkPromptList.Active)
            {
                this.txtAccount.Text = this.txtAccountID.Text = string.Empty;
            }

            connectionToSave.Credentials.TeamPassHost = this.txtHost.Text;
            connectionToSave.Credentials.TeamPassApiKey = this.txtKey.Password;
            connectionToSave.Credentials.TeamPassUsePersonalCredential = this.chkUsePersonalCredentials.Active;
            connectionToSave.Credentials.TeamPassUsername = this.txtUsername.Text;
            connectionToSave.Credentials.TeamPassAccount = this.txtAccount.Text;
            connectionToSave.Credentials.TeamPassAccountID = this.txtAccountID.Text;
            connectionToSave.Credentials.TeamPassAlwaysPromptWithList = this.chkPromptList.Active;

            return true;
        }

        private void LoadSettings()
        {
            this.txtHost.Text = this.Connection.Credentials.TeamPassHost;
            this.txtKey.Password = this.Connection.Credentials.TeamPassApiKey;
            this.chkUsePersonalCredentials.Active = this.Connection.Credentials.TeamPassUsePersonalCredential;
            this.txtUsername.Text = this.Connection.Credentials.TeamPassUsername;
            // Null stored values become empty strings for the text boxes.
            this.txtAccount.Text = this.Connection.Credentials.TeamPassAccount ?? string.Empty;
            this.txtAccountID.Text = this.Connection.Credentials.TeamPassAccountID ?? string.Empty;
            this.chkPromptList.Active = this.Connection.Credentials.TeamPassAlwaysPromptWithList;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // Browsing for a fixed account is disabled while the list is prompted each time.
            this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            // Every widget in the account-settings size group is disabled while personal
            // credentials are used, and enabled otherwise.
            this.sgAccountSettings.Widgets.ForEach(widget => widget.Sensitive = !this.chkUsePersonalCredentials.Active);
        }

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            // Uses the current, unsaved host, key, username and personal-credential choice; a
            // cancelled selection leaves both account fields unchanged.
            ITeamPassCredentialSelectionResult result = UIService.ShowTeamPassCredentialsSelection(this.txtHost.Text, this.txtKey.Password, this.txtUsername.Text, this.chkUsePersonalCredentials.Active);
            if (result.Cancel)
            {
                return;
            }

            this.txtAccount.Text = result.AccountName;
            this.txtAccountID.Text = result.AccountID;
        }
    }
}
