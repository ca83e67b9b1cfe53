/*
 * Edits a connection's TeamPass credential settings: host, API key, username and account.
 * LoadSettings fills the widgets from the stored Credentials, and two toggles enable or disable
 * related widgets. The browse handler queries the server with the values currently typed so the
 * user can pick an account. SaveInConnection validates the form in order and, if every check
 * passes, writes all values back; when the list prompt is on, it clears the account first.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views.Controls;
using Daldevel.Utils;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(TeamPassCredentialResolverConnectionTypeDescriptor))]
    public class TeamPassCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Builder
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly CheckButton chkUsePersonalCredentials;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Entry txtAccountID;
        [Builder.Object] private readonly Button butBrowseAccount;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly SizeGroup sgAccountSettings;
        /// <summary>
        /// API key entry wrapped in the constructor; it must exist before LoadSettings sets its
        /// Password.
        /// </summary>
        private readonly PasswordEntry txtKey;
        #endregion

        public TeamPassCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) 
            : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/TeamPassCredentialSettingsView.cs")
        {
            // The visibility wrapper created here is not stored; the entry below receives the
            // plain Gtk.Button looked up under the same id.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butKeyVisibility"));

            txtKey = new PasswordEntry(Builder.GetRawOwnedObject("txtKey"), Builder.GetObject("butKeyVisibility") as Gtk.Button)
            {
                TouchConnection = Connection,
            };

            LoadSettings();
        }

        /// <summary>
        /// Each failed check shows a warning and returns false, leaving connectionToSave unchanged.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // The API key is required only without personal credentials, but whatever the field
            // holds is saved in either case.
            if (!chkUsePersonalCredentials.Active && string.IsNullOrEmpty(txtKey.Password))
            {
                UIManager.ShowWarningMessage(MsgResources.TheAPIKeyIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // An account is required unless the list prompt is on; for example, with the prompt on
            // and an empty account, validation passes.
            if (!chkPromptList.Active && string.IsNullOrEmpty(txtAccount.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            // With the list prompt on, the account name and ID widgets are cleared before saving,
            // so both stored account values end up empty.
            if (chkPromptList.Active)
            {
                txtAccount.Text = txtAccountID.Text = string.Empty;
            }

            connectionToSave.Credentials.TeamPassHost = txtHost.Text;
            connectionToSave.Credentials.TeamPassApiKey = txtKey.Password;
            connectionToSave.Credentials.TeamPassUsePersonalCredential = chkUsePersonalCredentials.Active;
            connectionToSave.Credentials.TeamPassUsername = txtUsername.Text;
            connectionToSave.Credentials.TeamPassAccount = txtAccount.Text;
            connectionToSave.Credentials.TeamPassAccountID = txtAccountID.Text;
            connectionToSave.Credentials.TeamPassAlwaysPromptWithList = chkPromptList.Active;

            return true;
        }

        private void LoadSettings()
        {
            txtHost.Text = Connection.Credentials.TeamPassHost;
            txtKey.Password = Connection.Credentials.TeamPassApiKey;
            chkUsePersonalCredentials.Active = Connection.Credentials.TeamPassUsePersonalCredential;
            txtUsername.Text = Connection.Credentials.TeamPassUsername;
            // Null stored account values are shown as empty text.
            txtAccount.Text = Connection.Credentials.TeamPassAccount ?? string.Empty;
            txtAccountID.Text = Connection.Credentials.TeamPassAccountID ?? string.Empty;
            chkPromptList.Active = Connection.Credentials.TeamPassAlwaysPromptWithList;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // Browsing is disabled while the list prompt is on, since any chosen account would be
            // cleared on save.
            butBrowseAccount.Sensitive = !chkPromptList.Active;
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            // Every widget in the account-settings size group is enabled only while personal
            // credentials are off.
            sgAccountSettings.Widgets.ForEach(widget => widget.Sensitive = !chkUsePersonalCredentials.Active);
        }

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            // Queries with the host, key, username and personal-credentials flag as currently
            // shown in the form; on cancel, both account fields keep their values, otherwise the
            // name and ID are replaced together.
            var selection = UIService.ShowTeamPassCredentialsSelection(txtHost.Text, txtKey.Password, txtUsername.Text, chkUsePersonalCredentials.Active);
            if (selection.Cancel)
            {
                return;
            }

            txtAccount.Text = selection.AccountName;
            txtAccountID.Text = selection.AccountID;
        }
    }
}
