/*
 * Edits a connection's Dashlane credential resolver settings: an email and password or the user's
 * account settings, plus one vault account chosen by browsing or a prompt with a list each time.
 * The constructor wires the password field to its visibility button and then loads the stored
 * values. Browsing opens the vault with the chosen credentials and writes the picked account's
 * name and ID into the form. The toggles only change which grouped widgets are enabled, and
 * SaveInConnection validates the form and then copies it into the credentials.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using GLib;
using Gtk;
using PasswordManagerAccess.Common;
using PasswordManagerAccess.Dashlane;
using ConnectionEngine = Daldevel.RemoteDesktopManager.Managers.ConnectionEngine;
using static Daldevel.RemoteDesktopManager.Kernel;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(DashlaneCredentialResolverConnectionTypeDescriptor))]
    public class DashlaneCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Button butPasswordGeneratorDeviceID;
        [Builder.Object]
        private readonly CheckButton chkUseMyAccount;
        [Builder.Object]
        private readonly CheckButton chkPromptWithList;
        [Builder.Object]
        private readonly Entry txtAccountName;
        [Builder.Object]
        private readonly Entry txtAccountID;
        [Builder.Object]
        private readonly Entry txtEmail;
        [Builder.Object]
        private readonly SizeGroup groupAlwaysPromptList;
        [Builder.Object]
        private readonly SizeGroup groupUseMyAccount;
        
        private readonly PasswordEntry txtPassword;
        private Account account;

        public DashlaneCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode,
            """/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/DashlaneCredentialSettingsView.cs""")
        {
            // The visibility wrapper is built from the raw builder object and not kept. The
            // PasswordEntry receives the same button looked up as a Button, and TouchConnection is
            // set to the edited connection.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));

            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"),
                Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = Connection };

            LoadSettings();
        }

        /// <summary>
        /// Requires an email unless account settings are used, and an account name unless
        /// prompt-with-list is on. Failures show a message and return false without changing focus.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!chkUseMyAccount.Active && string.IsNullOrEmpty(txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.RequiredDashlaneUsername);
                return false;
            }

            if (!chkPromptWithList.Active && string.IsNullOrEmpty(txtAccountName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.RequiredDashlaneEntryName);
                return false;
            }

            // These fields are cleared in the form itself, so after a successful save both the
            // widgets and the stored values are empty.
            if (chkPromptWithList.Active)
            {
                txtAccountName.Text = string.Empty;
                txtAccountID.Text = string.Empty;
            }

            if (chkUseMyAccount.Active)
            {
                txtEmail.Text = string.Empty;
                txtPassword.Password = string.Empty;
            }

            connectionToSave.Credentials.DashlaneAlwaysPromptWithList = chkPromptWithList.Active;
            connectionToSave.Credentials.DashlaneUseMyAccountSettings = chkUseMyAccount.Active;
            connectionToSave.Credentials.DashlaneUsername = txtEmail.Text;
            connectionToSave.Credentials.DashlanePassword = txtPassword.Password;
            connectionToSave.Credentials.DashlaneAccountName = txtAccountName.Text;
            connectionToSave.Credentials.DashlaneAccountID = txtAccountID.Text;

            return true;
        }

        private void LoadSettings()
        {
            txtEmail.Text = Connection.Credentials.DashlaneUsername;
            txtPassword.Password = Connection.Credentials.DashlanePassword;
            txtAccountName.Text = Connection.Credentials.DashlaneAccountName;
            txtAccountID.Text = Connection.Credentials.DashlaneAccountID;
            chkPromptWithList.Active = Connection.Credentials.DashlaneAlwaysPromptWithList;
            chkUseMyAccount.Active = Connection.Credentials.DashlaneUseMyAccountSettings;
        }

        private void OnButBrowseDashlaneAccounts(object sender, EventArgs args)
        {
            string username;
            string password;

            if (chkUseMyAccount.Active)
            {
                // The settings from the configured save location are checked only for
                // completeness. When the username or password is missing, the account settings
                // dialog opens, and a false result stops the browse.
                DataSourceUserSettings selectedDataSource = MyAccountSettingsManager.GetUserSettings(Engine, Engine.Context.UserSettings.DashlaneSaveLocation);

                if (string.IsNullOrEmpty(selectedDataSource.DashlaneUsername) ||
                    string.IsNullOrEmpty(selectedDataSource.DashlanePassword))
                {
                    if (!UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.Dashlane))
                    {
                        return;
                    }
                }

                // The credentials used from here on come from DataSourceManager.UserSettings, not
                // from selectedDataSource.
                username = DataSourceManager.UserSettings.DashlaneUsername;
                password = DataSourceManager.UserSettings.DashlanePassword;
            }
            else
            {
                username = txtEmail.Text;
                password = txtPassword.Password;
            }

            try
            {
                // Any exception from opening or browsing the vault is logged silently and reported
                // with one generic message.
                Vault vault = Vault.Open(username, password, new DashlaneUI(Engine), new DashlaneSecureStorage());

                Account entry = DashlaneHelper.BrowseVault(vault);

                // A null entry means no account was picked, and the form is left unchanged.
                if (entry == null)
                {
                    return;
                }

                txtAccountName.Text = entry.Name;
                txtAccountID.Text = entry.Id;
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
            }
        }

        private void OnUseMyAccountToggled(object sender, EventArgs args)
        {
            // Widgets in groupUseMyAccount are enabled only while account settings are not used.
            groupUseMyAccount.Widgets.ForEach(widget => widget.Sensitive = !chkUseMyAccount.Active);
        }

        private void OnPromptWithListToggled(object sender, EventArgs args)
        {
            groupAlwaysPromptList.Widgets.ForEach(widget => widget.Sensitive = !chkPromptWithList.Active);
        }
        
        private void OnButPasswordGenerator(object sender, EventArgs args)
        {
            // The generator gets the complexity set by the connection's security settings. An
            // empty result leaves the current password unchanged.
            string newPassword = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));

            if (string.IsNullOrEmpty(newPassword)) return;

            txtPassword.Password = newPassword;
        }
    }
}
