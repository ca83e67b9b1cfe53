/*
 * Edits the settings that let a connection fetch its credentials from a Dashlane account:
 * LoadSettings fills the widgets from the connection's credentials, and SaveInConnection validates
 * them and writes them back. The browse button opens the vault with either the stored account
 * settings or the typed email and password, lets the user pick an account, and copies its name and
 * ID into the form. Two checkboxes switch modes: using account settings makes the email and
 * password unnecessary, and prompting with a list makes the account name unnecessary. Their toggle
 * handlers grey out the matching widget groups.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using PasswordManagerAccess.Dashlane;
using Ui = Daldevel.RemoteDesktopManager.Business.DashlaneUI;
using SecureStorage = Daldevel.RemoteDesktopManager.Business.DashlaneSecureStorage;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(DashlaneCredentialResolverConnectionTypeDescriptor))]
    public class DashlaneCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Button butPasswordGeneratorDeviceID;
        [Builder.Object] private readonly CheckButton chkUseMyAccount;
        [Builder.Object] private readonly CheckButton chkPromptWithList;
        [Builder.Object] private readonly Entry txtAccountName;
        [Builder.Object] private readonly Entry txtAccountID;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly SizeGroup groupAlwaysPromptList;
        [Builder.Object] private readonly SizeGroup groupUseMyAccount;

        /// <summary>
        /// Wraps the builder's password widget; it is built in the constructor rather than bound by
        /// attribute.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private Account account;

        public DashlaneCredentialSettingsView(Daldevel.RemoteDesktopManager.Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(connection, connectionEditMode)
        {
            var showPasswordButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));

            // The password entry must exist before LoadSettings runs, because LoadSettings writes
            // to it.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"),
                Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection
            };

            LoadSettings();
        }

        /// <summary>
        /// Validation stops at the first missing value without focusing a widget. An email is
        /// required unless account settings are used, and an account name is required unless a list
        /// is shown at connect time; the account ID is not checked.
        /// </summary>
        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            if (!chkUseMyAccount.Active && string.IsNullOrEmpty(txtEmail.Text))
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneUsername);
                return false;
            }

            if (!chkPromptWithList.Active && string.IsNullOrEmpty(txtAccountName.Text))
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowValidationMessage(MsgResources.RequiredDashlaneEntryName);
                return false;
            }

            // Fields made unnecessary by a checkbox are cleared in the form itself before saving,
            // so the connection stores empty strings for them and the form shows them blank
            // afterwards.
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

        void OnButBrowseDashlaneAccounts(object sender, EventArgs args)
        {
            string dashlaneUsername;
            string dashlanePassword;

            // With account settings, a missing stored name or password opens the account dialog,
            // and cancelling it ends the browse. Otherwise the name and password are read from the
            // data source's user settings.
            if (chkUseMyAccount.Active)
            {
                var userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.DashlaneSaveLocation, Engine);
                if (string.IsNullOrEmpty(userSettings.DashlaneUsername) || string.IsNullOrEmpty(userSettings.DashlanePassword))
                {
                    if (!Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Dashlane, Engine))
                    {
                        return;
                    }
                }

                dashlaneUsername = DataSourceManager.UserSettings.DashlaneUsername;
                dashlanePassword = DataSourceManager.UserSettings.DashlanePassword;
            }
            else
            {
                dashlaneUsername = txtEmail.Text;
                dashlanePassword = txtPassword.Password;
            }

            try
            {
                // Any exception from opening or browsing the vault is logged and a generic error
                // is shown. A null account means nothing was picked, and the form is left
                // unchanged.
                Account account = DashlaneHelper.BrowseVault(Vault.Open(dashlaneUsername, dashlanePassword, new Ui(), new SecureStorage()));

                if (account == null)
                {
                    return;
                }

                txtAccountName.Text = account.Name;
                txtAccountID.Text = account.Id;
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
            }
        }

        void OnUseMyAccountToggled(object sender, EventArgs args)
        {
            // Greys out every widget in the account group while the box is checked; the
            // prompt-list handler below does the same for its own group.
            groupUseMyAccount.Widgets.ForEach(widget => widget.Sensitive = !chkUseMyAccount.Active);
        }
        void OnPromptWithListToggled(object sender, EventArgs args)
        {
            groupAlwaysPromptList.Widgets.ForEach(widget => widget.Sensitive = !chkPromptWithList.Active);
        }

        void OnButPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(true);
            // An empty or null result leaves the current password unchanged.
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            txtPassword.Password = password;
        }
    }
}
