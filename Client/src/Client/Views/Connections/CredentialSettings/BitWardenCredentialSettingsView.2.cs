/*
 * Edits the Bitwarden settings of a credential connection: the constructor builds the password
 * entries and widget groups, then LoadSettings copies the stored credentials into the widgets.
 * SaveInConnection runs CanSave and writes the widget values back, blanking fields that the chosen
 * modes leave unused. OnBrowseCredentials signs in with either the user's account settings or the
 * values typed here, lets the user pick a vault entry, and stores its name in the entry box and
 * its id directly on Connection. The DisableMyAccountSettings policy is checked at load, save and
 * browse, so a checked account-settings box is ignored there when the policy forbids it.
 */
using System;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(BitwardenCredentialResolverConnectionTypeDescriptor))]
    public class BitWardenCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ComboBox cbHost;
        [Builder.Object] private readonly ListStore storeHost;

        [Builder.Object] private readonly Entry txtUrl;

        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;

        [Builder.Object] private readonly Grid mainGrid;

        [Builder.Object] private readonly Label lblClientId;
        [Builder.Object] private readonly Entry txtClientId;
        [Builder.Object] private readonly Label lblClientSecret;
        [Builder.Object] private readonly Label lblUrl;

        [Builder.Object] private readonly Label lblMasterPassword;

        [Builder.Object] private readonly Button butSecretVisibility;
        [Builder.Object] private readonly Button butPasswordVisibility;

        [Builder.Object] private readonly CheckButton chkAskPassword;

        [Builder.Object] private readonly Entry txtCredentials;
        [Builder.Object] private readonly Button butBrowseCredentials;
        [Builder.Object] private readonly CheckButton chkPromptWithList;

        /// <summary>
        /// These two entries are built in the constructor rather than through Builder.Object,
        /// because each wraps the raw builder widget together with its visibility button.
        /// </summary>
        private readonly PasswordEntry txtClientSecret;
        private readonly PasswordEntry txtMasterPassword;

        private string selectedAccountId;

        public BitWardenCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) :
            base(connection, connectionEditMode)
        {
            mainGrid.EnableAutoRowSensitivity();

            txtMasterPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterPassword"), new PasswordVisibilityButton(butPasswordVisibility.OwnedHandle))
            {
                TouchConnection = Connection
            };
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtMasterPassword);

            txtClientSecret = new PasswordEntry(Builder.GetRawOwnedObject("txtClientSecret"), new PasswordVisibilityButton(butSecretVisibility.OwnedHandle))
            {
                TouchConnection = Connection
            };
            
            // The URL widgets are grouped under cbHost with a condition that holds only for
            // Vaultwarden, the one host mode whose custom URL SaveInConnection keeps; the group is
            // set to change visibility, not sensitivity.
            WidgetGroup hostGroup = new WidgetGroup(txtUrl, lblUrl)
            {
                ChangeVisibilityOnToggle = true, ChangeSensitivityOnToggle = false,
                Condition = () => cbHost.GetSelectedValue<BitwardenHostMode>() == BitwardenHostMode.Vaultwarden,
                MainToggleWidget = cbHost
            };
            
            // InverseValue ties these widgets to the opposite state of their toggle, which matches
            // the fields CanSave skips when account settings or the list prompt are on.
            WidgetGroup myAccountSettingsGroup = new WidgetGroup(txtClientId, chkAskPassword, txtMasterPassword, txtClientSecret) { InverseValue = true, MainToggleWidget = chkUseMyAccountSettings };
            WidgetGroup askForPasswordGroup = new WidgetGroup(txtCredentials) { InverseValue = true, MainToggleWidget = chkPromptWithList };
            
            // When shared passwords are disabled, the master password entry is made insensitive
            // instead of being grouped under chkAskPassword.
            if (!ConnectionManager.DataSourceSettings.DisableSharedPassword)
            {
                WidgetGroup sharedPasswordGroup = new WidgetGroup(txtMasterPassword) { InverseValue = true, MainToggleWidget = chkAskPassword };
            }
            else
            {
                txtMasterPassword.Sensitive = false;
            }

            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A failed validation returns before any field of connectionToSave is written.
            if (!CanSave())
            {
                return false;
            }
            
            connectionToSave.Credentials.BitwardenHostMode = cbHost.GetSelectedValue<BitwardenHostMode>();
            // A custom URL is kept only for Vaultwarden; every other host mode stores an empty
            // string.
            connectionToSave.Credentials.BitwardenCustomUrl = connectionToSave.Credentials.BitwardenHostMode == BitwardenHostMode.Vaultwarden ? txtUrl.Text : string.Empty;
            
            connectionToSave.Credentials.BitwardenUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;

            // With account settings in use, the per-connection widgets are blanked first, so the
            // assignments below store an empty id, secret and password and a false ask flag.
            if (connectionToSave.Credentials.BitwardenUseMyAccountSettings)
            {
                txtClientId.Text = string.Empty;
                txtClientSecret.Password = string.Empty;
                txtMasterPassword.Password = string.Empty;
                chkAskPassword.Active = false;
            }

            connectionToSave.Credentials.BitwardenClientID = txtClientId.Text;
            connectionToSave.Credentials.BitwardenClientSecret = txtClientSecret.Password;
            connectionToSave.Credentials.BitwardenAlwaysPromptForPassword = chkAskPassword.Active;
            // The password is stored only when it is not asked for each time; for example, ask
            // checked with "abc" typed saves an empty password.
            connectionToSave.Credentials.BitwardenPassword = !chkAskPassword.Active ? txtMasterPassword.Password : string.Empty;
            connectionToSave.Credentials.BitwardenAlwaysPromptWithList = chkPromptWithList.Active;
            // Prompting with a list at use time drops any fixed entry, so the account id and the
            // shown name are both cleared before the name is written.
            if (connectionToSave.Credentials.BitwardenAlwaysPromptWithList)
            {
                connectionToSave.Credentials.BitwardenAccountId = string.Empty;
                txtCredentials.Text = string.Empty;
            }

            connectionToSave.Credentials.BitwardenAccountName = txtCredentials.Text;

            return true;
        }

        private void LoadSettings()
        {
            Connection connectionToLoad = Connection;
            cbHost.PopulateLocalized<BitwardenHostMode>(mode => mode == connectionToLoad.Credentials.BitwardenHostMode);
            txtUrl.Text = connectionToLoad.Credentials.BitwardenCustomUrl;
            
            // A stored true flag still loads unchecked when the policy disables account settings.
            chkUseMyAccountSettings.Active = connectionToLoad.Credentials.BitwardenUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;

            txtClientId.Text = connectionToLoad.Credentials.BitwardenClientID;
            txtClientSecret.Password = connectionToLoad.Credentials.BitwardenClientSecret;
            txtMasterPassword.Password = connectionToLoad.Credentials.BitwardenPassword;
            chkAskPassword.Active = connectionToLoad.Credentials.BitwardenAlwaysPromptForPassword;
            chkPromptWithList.Active = connectionToLoad.Credentials.BitwardenAlwaysPromptWithList;

            txtCredentials.Text = connectionToLoad.Credentials.BitwardenAccountName;
            
            // The account id has no widget, so it is held in this field.
            selectedAccountId = connectionToLoad.Credentials.BitwardenAccountId;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one message. Client id,
        /// secret and password are required only without account settings, and the password only
        /// when it is not asked for each time. A credential entry is required unless the list
        /// prompt is on.
        /// </summary>
        private bool CanSave()
        {
            if (!chkUseMyAccountSettings.Active)
            {
                if (string.IsNullOrEmpty(txtClientId.Text))
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheClientIdIsRequired, txtClientId);
                    return false;
                }

                if (string.IsNullOrEmpty(txtClientSecret.Password))
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheClientSecretIsRequired, txtClientSecret);
                    return false;
                }

                if (string.IsNullOrEmpty(txtMasterPassword.Password) && !chkAskPassword.Active)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtMasterPassword);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(txtCredentials.Text) && !chkPromptWithList.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustSelectABitwardenCredentialEntry, null, null);
                return false;
            }
            
            return true;
        }

        private void OnBrowseCredentials(object sender, EventArgs args)
        {
            string clientId, secret, password;
            // Picks where the client id, secret and password come from: the user's account
            // settings or the fields on this view.
            if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // Because && binds tighter than ||, the settings dialog is needed either in
                // ClientApiKey mode with no username, or in PasswordOnly or WebBrowser mode with
                // no client id.
                bool showMyAccountSettings = DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.ClientApiKey &&
                                             string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenUsername) || (DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.PasswordOnly || DataSourceManager.UserSettings.BitwardenAuthenticationMode == BitwardenAuthenticationMode.WebBrowser) && string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenClientID);
                // The dialog opens only when needed; if it returns false, browsing stops with
                // nothing changed.
                if (showMyAccountSettings && !Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.BitWarden, Engine))
                {
                    return;
                }

                // These values are read only after the optional dialog has returned.
                clientId = DataSourceManager.UserSettings.BitwardenClientID;
                secret = DataSourceManager.UserSettings.BitwardenClientSecret;
                password = DataSourceManager.UserSettings.BitwardenPassword;
            }
            else
            {
                password = txtMasterPassword.Password;
                clientId = txtClientId.Text;
                secret = txtClientSecret.Password;
                
                // With ask checked, the typed password is replaced by a login prompt, and an empty
                // result aborts the browse.
                if (chkAskPassword.Active)
                {
                    password = Kernel.UIService.ShowLoginPassword(StaticResources.Bitwarden, ImageResources.CredentialBitwardenLarge, null, null);
                    if (string.IsNullOrEmpty(password))
                    {
                        return;
                    }
                }
            }
            
            var hostMode = cbHost.GetSelectedValue<BitwardenHostMode>();
            // As in SaveInConnection, the URL is passed only for Vaultwarden; a failed
            // initialization shows an error and leaves the entry as it was.
            if (!BitwardenManager.InitializeAPIKey(clientId, secret, password, hostMode == BitwardenHostMode.Vaultwarden ? txtUrl.Text : string.Empty))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden), null, null);
                return;
            }

            var results = Kernel.UIService.ShowSelectBitwardenEntry();
            // A cancel or an empty selection keeps the current entry.
            if (results.Canceled || results.SelectedAccount == null)
            {
                return;
            }

            txtCredentials.Text = results.SelectedAccount.Name;
            // The id is written straight onto the edited Connection instead of through
            // SaveInConnection, which only ever clears it.
            Connection.Credentials.BitwardenAccountId = results.SelectedAccount.Id;
        }
    }
}
