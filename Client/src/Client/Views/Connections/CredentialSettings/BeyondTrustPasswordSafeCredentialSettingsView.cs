/*
 * Edits the BeyondTrust Password Safe credential settings of a connection, gated by a Password
 * Safe license. The constructor builds two password entries, loads the stored values, shows a
 * license warning grid and disables the settings box when unlicensed, then applies widget
 * sensitivity. SaveInConnection checks the license again, validates through CanLoginFromControls,
 * and writes the values back, blanking those that the check boxes make irrelevant. OnBrowseEntry
 * builds a console API credential from the form or from the user's account settings, opens an
 * entry picker, and stores the chosen entry's request ID, ID and name. SetControlStates is rerun
 * whenever a check button changes.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor))]
    public class BeyondTrustPasswordSafeCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// gridInvalidLicense is shown only when unlicensed, and boxSettings is sensitive only when
        /// licensed.
        /// </summary>
        [UI] private readonly Grid gridInvalidLicense = default;
        [UI] private readonly Grid boxSettings = default;

        [UI] private readonly Image imgInvalidLicense = default;
        [UI] private readonly Label lblTitle = default;
        [UI] private readonly Entry txtHost = default;
        [UI] private readonly CheckButton chkUseMyAccountSettings = default;
        [UI] private readonly Label lblUserName = default;
        [UI] private readonly Entry txtUsername = default;
        [UI] private readonly Label lblDomain = default;
        [UI] private readonly Entry txtDomain = default;
        [UI] private readonly Label lblPassword = default;
        [UI] private readonly CheckButton chkAlwaysAskPassword = default;
        [UI] private readonly Label lblEntry = default;
        [UI] private readonly Entry txtEntryName = default;
        [UI] private readonly Button butBrowseEntry = default;
        [UI] private readonly CheckButton chkAlwaysPromptWithList = default;
        
        /// <summary>
        /// Both password entries are built in the constructor from raw builder objects rather than
        /// being Builder.Object fields.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtApplicationAPIKey;
        /// <summary>
        /// These IDs of the selected entry are not shown in any widget. They come from the
        /// connection, are replaced only by a successful browse, and are saved together with the
        /// entry name.
        /// </summary>
        private string entryRequestId;
        private string entryId;

        public BeyondTrustPasswordSafeCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // The main password gets a button box, while the API key gets only a visibility
            // button.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"),
                new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxPasswordButtons"), true, false, false))
            {
                TouchConnection = Connection
            };

            this.txtApplicationAPIKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtApplicationAPIKey"),
                new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordAPIKey")))
            {
                TouchConnection = Connection
            };

            this.imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Palette35).ToPixbuf();
            this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(Product.PasswordSafe);

            // Loading runs before SetControlStates so that sensitivity reflects the loaded
            // check-box states.
            LoadSettings();

            var isLicensed = RegistrationManager.IsLicensed(Engine, Product.PasswordSafe, false);

            this.gridInvalidLicense.Visible = !isLicensed;
            this.boxSettings.Sensitive = isLicensed;

            SetControlStates();
        }

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // Unlicensed saves return false before anything is written.
            if (!RegistrationManager.IsLicensed(Engine, Product.PasswordSafe, true)) return false;

            // These are the same host and username checks that OnBrowseEntry uses.
            if (!CanLoginFromControls())
            {
                return false;
            }

            // An entry name is needed unless the list prompt is on; its ID fields are not checked.
            if (string.IsNullOrEmpty(txtEntryName.Text) && !chkAlwaysPromptWithList.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.EntryIsRequired, txtEntryName);
                return false;
            }

            connectionToSave.Credentials.BeyondTrustPasswordSafeHost = txtHost.Text;
            connectionToSave.Credentials.BeyondTrustPasswordSafeApplicationAPIKey = txtApplicationAPIKey.Password;
            connectionToSave.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings = chkUseMyAccountSettings.Active;
            // With account settings on, the username, domain and password are saved empty and
            // AlwaysAskPassword is saved false, whatever the widgets hold. The API key and host
            // are always saved.
            connectionToSave.Credentials.BeyondTrustPasswordSafeUsername = chkUseMyAccountSettings.Active ? string.Empty : txtUsername.Text;
            connectionToSave.Credentials.BeyondTrustPasswordSafeDomain = chkUseMyAccountSettings.Active ? string.Empty : txtDomain.Text; 
            connectionToSave.Credentials.BeyondTrustPasswordSafePassword = chkUseMyAccountSettings.Active ? string.Empty : txtPassword.Password;
            connectionToSave.Credentials.BeyondTrustPasswordSafeAlwaysAskPassword = !chkUseMyAccountSettings.Active && chkAlwaysAskPassword.Active;
            connectionToSave.Credentials.BeyondTrustPasswordSafeAlwaysPromptWithList = chkAlwaysPromptWithList.Active;
            // With the list prompt on, the two entry IDs and the name are all saved empty.
            connectionToSave.Credentials.BeyondTrustPasswordSafeEntryRequestId = chkAlwaysPromptWithList.Active ? string.Empty : this.entryRequestId;
            connectionToSave.Credentials.BeyondTrustPasswordSafeEntryId = chkAlwaysPromptWithList.Active ? string.Empty : this.entryId;
            connectionToSave.Credentials.BeyondTrustPasswordSafeEntryName = chkAlwaysPromptWithList.Active ? string.Empty : txtEntryName.Text;

            return true;
        }

        private bool CanLoginFromControls()
        {

            if (string.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
                return false;
            }

            if (!txtHost.Text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !txtHost.Text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl, txtHost);
                return false;
            }

            // The username is checked only when account settings are off. The domain and password
            // are never checked, so a blank password passes.
            if (string.IsNullOrEmpty(txtUsername.Text) && !chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                return false;
            }

            return true;
        }

        private void LoadSettings()
        {
            this.txtHost.Text = Connection.Credentials.BeyondTrustPasswordSafeHost;
            this.chkUseMyAccountSettings.Active = Connection.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings;
            this.txtUsername.Text = Connection.Credentials.BeyondTrustPasswordSafeUsername;
            this.txtDomain.Text = Connection.Credentials.BeyondTrustPasswordSafeDomain; 
            this.txtPassword.Password = Connection.Credentials.BeyondTrustPasswordSafePassword;
            this.txtApplicationAPIKey.Password = Connection.Credentials.BeyondTrustPasswordSafeApplicationAPIKey;
            this.chkAlwaysAskPassword.Active = Connection.Credentials.BeyondTrustPasswordSafeAlwaysAskPassword;
            this.entryRequestId = Connection.Credentials.BeyondTrustPasswordSafeEntryRequestId;
            this.entryId = Connection.Credentials.BeyondTrustPasswordSafeEntryId;
            this.txtEntryName.Text = Connection.Credentials.BeyondTrustPasswordSafeEntryName;
            this.chkAlwaysPromptWithList.Active = Connection.Credentials.BeyondTrustPasswordSafeAlwaysPromptWithList;
        }

        private void SetControlStates()
        {
            // With both boxes unchecked, every field is enabled. Account settings on disables the
            // username, domain, password and always-ask. Always-ask on by itself disables only the
            // password.
            this.lblUserName.Sensitive = this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.lblDomain.Sensitive = this.txtDomain.Sensitive = !this.chkUseMyAccountSettings.Active; 
            // The password stays enabled only while both the account-settings and always-ask boxes
            // are unchecked.
            this.lblPassword.Sensitive = this.txtPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active;
            this.chkAlwaysAskPassword.Sensitive = !this.chkUseMyAccountSettings.Active;

            // The entry label, name field and browse button are enabled only while the list prompt
            // is off.
            this.lblEntry.Sensitive = this.txtEntryName.Sensitive = this.butBrowseEntry.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        private void OnBrowseEntry(object sender, EventArgs args)
        {
            // Browsing needs a usable host and username first, and it shows the same error
            // messages as saving.
            if (!CanLoginFromControls()) return;

            string username;
            string domain; 
            string password;

            if (this.chkUseMyAccountSettings.Active)
            {
                // The settings are read from the save location configured in the user settings. If
                // their username is empty, the My Account dialog opens; cancelling aborts, and
                // otherwise the settings are reloaded.
                var settings = MyAccountSettingsManager.GetUserSettings(Engine, DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation);

                if (string.IsNullOrEmpty(settings.BeyondTrustPasswordSafeUsername))
                {
                    if (!UIManager.ShowMyAccountSettings(MyAccountSettingsType.BeyondTrustPasswordSafe, Engine))
                    {
                        return;
                    }

                    settings = MyAccountSettingsManager.GetUserSettings(Engine, DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation);
                }

                username = settings.BeyondTrustPasswordSafeUsername;
                domain = settings.BeyondTrustPasswordSafeDomain; 
                password = settings.BeyondTrustPasswordSafePassword;

                // When the account keeps its password in memory, the stored password is replaced
                // by the in-memory field value. A failed setup aborts the browse.
                if (settings.BeyondTrustPasswordSafeKeepPasswordInMemory)
                {
                    if (!InMemoryFieldManager.SetupInMemoryFields(Engine, Connection, null))
                        return;

                    password = InMemoryFieldManager.GetInMemoryFieldValue("6DD17193-A122-43C3-A5A8-69962B3893BE");
                }
            }
            else
            {
                username = this.txtUsername.Text;
                domain = this.txtDomain.Text; 
                password = this.txtPassword.Password;
            }

            // The host and API key always come from the form, even when the account settings
            // supply the login.
            var credential = new BeyondTrustPasswordSafeConsoleAPICredential
            {
                Host = this.txtHost.Text,
                Username = username,
                Domain = domain,
                Password = password,
                ApplicationAPIKey = this.txtApplicationAPIKey.Password
            };

            var reader = new BeyondTrustPasswordSafeConsoleReader(Engine, credential);
            var result = UIService.SelectBeyondTrustSafePassword(Engine, reader);

            // Cancelling, getting no account or getting an empty request ID all return early, so
            // the request ID, entry ID and name are only ever updated together.
            if (result.Canceled) return;

            var account = result.Account;
            if (account == null) return;
            var requestId = reader.GetRequestID(account);
            if (string.IsNullOrEmpty(requestId)) return;
            this.entryRequestId = requestId;

            this.entryId = account.AccountID;
            this.txtEntryName.Text = account.Account;

        }

        private void OnInvalidLicenseHelp(object sender, EventArgs args)
        {
            RegistrationManager.LaunchHelpForIntegrations();
        }
        
        /// <summary>
        /// A single handler serves all the check buttons and recomputes every widget state.
        /// </summary>
        private void OnCheckButtonChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
