/*
 * Edits the Keeper credential settings of a connection in a Gtk form whose widgets are bound from
 * the builder. The constructor wraps the password entry, then LoadSettings fills the controls from
 * connection.Credentials, populates the three enum combo boxes and calls SetControlStates, which
 * shows, hides or greys fields for the chosen login type. Every toggle and combo handler reruns
 * SetControlStates. SaveInConnection validates and then SaveConnectionFromControls copies the form
 * back, emptying values the login type does not use. OnBrowseCredentials runs the same copy on a
 * clone so the vault is queried with unsaved edits, and keeps the picked record's title and uid.
 */
using Daldevel.RemoteDesktopManager.Business;
using Client.Views.Controls;
using Core;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using KeeperSecurity.Vault;
using Localization;
using System;
using Client.Utils;
using Client.Windows.Select;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Integration;
using Daldevel.Utils;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Overrides only SaveInConnection from BaseConnectionSettingsView; apart from the widgets, the
    /// only state it keeps is selectedAccountId.
    /// </summary>
    [EditorForTypeDescriptor(typeof(KeeperCredentialResolverConnectionTypeDescriptor))]
    public class KeeperCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Model column that holds the enum value of a row; the three Current* properties read it
        /// from the active row of cbLoginType, cbPrivateKey and cbRegion.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Widgets

        [Builder.Object]
        private readonly Label lblLoginType;

        [Builder.Object]
        private readonly Label lblRegion;

        [Builder.Object]
        private readonly Label lblEmail;

        [Builder.Object]
        private readonly Label lblEnterpriseDomain;

        [Builder.Object]
        private readonly Label lblMasterPassword;

        [Builder.Object]
        private readonly Label lblCredentials;

        [Builder.Object]
        private readonly Label lblPrivateKey;

        [Builder.Object]
        private readonly Label lblFieldName;

        [Builder.Object]
        private readonly Button butHidePassword;

        [Builder.Object]
        private readonly Button butBrowseCredentials;

        [Builder.Object]
        private readonly CheckButton chkUseMyAccount;

        [Builder.Object]
        private readonly CheckButton chkUseMasterPassword;

        [Builder.Object]
        private readonly CheckButton chkAlwaysAskPassword;

        [Builder.Object]
        private readonly CheckButton chkAlwaysPromptWithList;

        [Builder.Object]
        private readonly CheckButton chkEnableExtendedDeviceInfo;

        [Builder.Object]
        private readonly Entry txtEmail;

        [Builder.Object]
        private readonly Entry txtEnterpriseDomain;

        [Builder.Object]
        private readonly Entry txtCredentials;

        [Builder.Object]
        private readonly Entry txtCustomFieldName;

        [Builder.Object]
        private readonly ComboBox cbLoginType;

        [Builder.Object]
        private readonly ComboBox cbRegion;

        [Builder.Object]
        private readonly ComboBox cbPrivateKey;

        [Builder.Object]
        private readonly SizeGroup sgEmail;

        [Builder.Object]
        private readonly SizeGroup sgPassword;

        [Builder.Object]
        private readonly SizeGroup sgEnterpriseDomain;

        /// <summary>
        /// Not builder-bound: it is built in the constructor around the raw txtPassword and
        /// butHidePassword objects, and must exist before LoadSettings writes its Password.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        #endregion

        // Use to save selected account id.
        private string selectedAccountId;

        public KeeperCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"),
                                            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword")))
            {
                TouchConnection = Connection
            };

            // Runs after txtPassword is created, because LoadSettings sets its Password and
            // SetControlStates sets its Sensitive.
            LoadSettings(connection);
        }

        /// <summary>
        /// Falls back to Standard when no row is active, so validation and saving still see a
        /// defined login type.
        /// </summary>
        private KeeperLoginType CurrentKeeperLoginType
        {
            get
            {
                if (cbLoginType.GetActiveIter(out var iter))
                    return (KeeperLoginType)cbLoginType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return KeeperLoginType.Standard;
            }
        }

        /// <summary>
        /// Falls back to None when no row is active, which keeps the custom field name hidden and
        /// unsaved.
        /// </summary>
        private KeeperPrivateKeyType CurrentKeeperPrivateKeyType
        {
            get
            {
                if (cbPrivateKey.GetActiveIter(out var iter))
                    return (KeeperPrivateKeyType)cbPrivateKey.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return KeeperPrivateKeyType.None;
            }
        }

        /// <summary>
        /// Falls back to US when no row is active.
        /// </summary>
        private KeeperRegion CurrentKeeperRegion
        {
            get
            {
                if (cbRegion.GetActiveIter(out var iter))
                    return (KeeperRegion)cbRegion.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return KeeperRegion.US;
            }
        }

        /// <summary>
        /// Returns true without writing when the credential type is not KeeperEnterprise. Otherwise
        /// the first failing rule shows an error and returns false with nothing written. The rules
        /// are: an email unless the login is Sso or uses My Account, an enterprise domain for Sso,
        /// and a chosen entry unless the list prompt is on.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.KeeperEnterprise)
                return true;

            var loginType = CurrentKeeperLoginType;

            // Example: Persistent login, My Account off, empty email gives the email error; with
            // Sso the email is never checked.
            if (loginType != KeeperLoginType.Sso && (!chkUseMyAccount.Active) && string.IsNullOrEmpty(txtEmail.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);

                return false;
            }

            if (loginType == KeeperLoginType.Sso && string.IsNullOrEmpty(txtEnterpriseDomain.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEnterpriseDomainIsRequired);
                
                return false;
            }

            // selectedAccountId is filled by LoadSettings or by a successful browse; typing in
            // txtCredentials alone does not set it.
            if (string.IsNullOrEmpty(selectedAccountId) && !chkAlwaysPromptWithList.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustSelectACredentialEntry);
                
                return false;
            }

            SaveConnectionFromControls(connectionToSave);

            return true;
        }

        /// <summary>
        /// Copies every control into connectionToSave with no validation, so OnBrowseCredentials
        /// can also use it on a clone. Values that do not apply to the login type are stored as
        /// empty strings or false.
        /// </summary>
        private void SaveConnectionFromControls(Connection connectionToSave)
        {
            var loginType = CurrentKeeperLoginType;
            var privateKeyType = CurrentKeeperPrivateKeyType;

            // Clears the password control itself, not just the saved value, so the field stays
            // empty after the call.
            if (chkAlwaysAskPassword.Active)
                txtPassword.Password = string.Empty;

            // Later assignments read this stored flag instead of the checkbox, so it must be
            // written first; under DisableMyAccountSettings it is always false.
            connectionToSave.Credentials.KeeperUseMyAccountSettings = loginType != KeeperLoginType.Sso && chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            connectionToSave.Credentials.KeeperUsername = (loginType != KeeperLoginType.Sso && !connectionToSave.Credentials.KeeperUseMyAccountSettings) ? txtEmail.Text : string.Empty;
            // Example: Standard login, My Account off, always-ask off stores the typed password;
            // Persistent without the master password option, or Sso, stores an empty string.
            connectionToSave.Credentials.KeeperPassword = (!connectionToSave.Credentials.KeeperUseMyAccountSettings && !chkAlwaysAskPassword.Active && (loginType == KeeperLoginType.Standard || (loginType == KeeperLoginType.Persistent && chkUseMasterPassword.Active))) ? txtPassword.Password : string.Empty;
            connectionToSave.Credentials.KeeperEnterpriseDomain = loginType == KeeperLoginType.Sso ? txtEnterpriseDomain.Text : string.Empty;
            connectionToSave.Credentials.KeeperAlwaysPromptForPassword = chkAlwaysAskPassword.Active && (loginType == KeeperLoginType.Standard || (loginType == KeeperLoginType.Persistent && chkUseMasterPassword.Active));
            connectionToSave.Credentials.KeeperAlwaysPromptWithList = chkAlwaysPromptWithList.Active;
            // This second assignment replaces the one above and is the value that is kept; for Sso
            // it is always false.
            connectionToSave.Credentials.KeeperAlwaysPromptForPassword = chkAlwaysAskPassword.Active && (loginType == KeeperLoginType.Standard || (loginType == KeeperLoginType.Persistent && chkUseMasterPassword.Active));
            connectionToSave.Credentials.KeeperUseAlternatePassword = chkUseMasterPassword.Active;
            // With the list prompt on, both the entry name and id are stored empty, so an entry is
            // chosen when the list appears.
            connectionToSave.Credentials.KeeperAccountName = !chkAlwaysPromptWithList.Active ? txtCredentials.Text : string.Empty;
            connectionToSave.Credentials.KeeperAccountId = !chkAlwaysPromptWithList.Active ? selectedAccountId : string.Empty;

            connectionToSave.Credentials.KeeperLoginType = loginType;
            connectionToSave.Credentials.KeeperRegion = CurrentKeeperRegion;

            connectionToSave.Credentials.KeeperPrivateKeyType = privateKeyType;
            connectionToSave.Credentials.KeeperPrivateKeyCustomFieldName = (privateKeyType == KeeperPrivateKeyType.CustomField) ? txtCustomFieldName.Text : string.Empty;

            connectionToSave.Credentials.KeeperEnableExtendedDeviceInformation = chkEnableExtendedDeviceInfo.Active;
        }

        /// <summary>
        /// Reads every stored value into the controls. Each PopulateLocalized call fills a combo
        /// with the enum's values and selects the one matching the stored setting.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            // Under DisableMyAccountSettings the box loads unchecked even if the connection had it
            // set.
            chkUseMyAccount.Active = connection.Credentials.KeeperUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            txtEmail.Text = connection.Credentials.KeeperUsername;
            txtPassword.Password = connection.Credentials.KeeperPassword;
            txtEnterpriseDomain.Text = connection.Credentials.KeeperEnterpriseDomain;
            chkUseMasterPassword.Active = connection.Credentials.KeeperUseAlternatePassword;
            chkAlwaysPromptWithList.Active = connection.Credentials.KeeperAlwaysPromptWithList;
            chkAlwaysAskPassword.Active = connection.Credentials.KeeperAlwaysPromptForPassword;
            txtCredentials.Text = connection.Credentials.KeeperAccountName;
            selectedAccountId = connection.Credentials.KeeperAccountId;
            WidgetUtils.PopulateLocalized<KeeperPrivateKeyType>(cbPrivateKey, value => value == connection.Credentials.KeeperPrivateKeyType);
            txtCustomFieldName.Text = connection.Credentials.KeeperPrivateKeyCustomFieldName;
            // Only KeeperRegion.US gets a replacement label, lblUnitedStates; the other regions
            // keep their localized text.
            WidgetUtils.PopulateLocalized<KeeperRegion>(cbRegion, region => region == connection.Credentials.KeeperRegion, overridenStrings: new()
            {
                { KeeperRegion.US, UIResources.lblUnitedStates }
            });
            WidgetUtils.PopulateLocalized<KeeperLoginType>(cbLoginType, value => value == connection.Credentials.KeeperLoginType);
            chkEnableExtendedDeviceInfo.Active = connection.Credentials.KeeperEnableExtendedDeviceInformation;

            // Must come last because it reads the combos and checkboxes set above.
            SetControlStates();
        }

        /// <summary>
        /// Derives the visibility and sensitivity of each field from the current login type,
        /// private key type and checkboxes; it changes no stored values.
        /// </summary>
        private void SetControlStates()
        {
            var loginType = CurrentKeeperLoginType;
            var privateKeyType = CurrentKeeperPrivateKeyType;

            chkUseMyAccount.Visible = (loginType != KeeperLoginType.Sso && !PolicyManager.Policy.DisableMyAccountSettings);

            // Disabled rather than hidden, so an email typed before checking My Account stays in
            // the field.
            txtEmail.Sensitive = !chkUseMyAccount.Active;
            // The data source can forbid shared passwords; the field and the show button below are
            // then read-only.
            txtPassword.Sensitive = !chkUseMyAccount.Active && !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            butHidePassword.Sensitive = !chkUseMyAccount.Active && !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            chkAlwaysAskPassword.Sensitive = !chkUseMyAccount.Active;
            butBrowseCredentials.Sensitive = !chkAlwaysPromptWithList.Active;

            lblEmail.Sensitive = txtEmail.Sensitive;
            lblMasterPassword.Sensitive = txtPassword.Sensitive;
            lblCredentials.Sensitive = butBrowseCredentials.Sensitive;

            // A size group covers a row's label and input, so each assignment shows or hides whole
            // rows. Example: Persistent with the master password option off hides the password
            // rows, and Sso shows only the domain rows.
            sgEmail.Widgets.ForEach(widget => widget.Visible = loginType != KeeperLoginType.Sso);
            sgPassword.Widgets.ForEach(widget => widget.Visible = loginType == KeeperLoginType.Standard || (loginType == KeeperLoginType.Persistent && chkUseMasterPassword.Active));
            sgEnterpriseDomain.Widgets.ForEach(widget => widget.Visible = loginType == KeeperLoginType.Sso);

            chkUseMasterPassword.Visible = loginType == KeeperLoginType.Persistent;

            // The custom field name and its label appear only for the CustomField private key
            // type.
            txtCustomFieldName.Visible = privateKeyType == KeeperPrivateKeyType.CustomField;
            lblFieldName.Visible = privateKeyType == KeeperPrivateKeyType.CustomField;
        }

        /// <summary>
        /// Chooses the account to query in one of three ways: Sso uses the enterprise domain as
        /// username with no password, My Account uses the stored user settings, and otherwise the
        /// form's email and password are used. The vault is then opened and a selection window
        /// shows its records.
        /// </summary>
        private void OnBrowseCredentials(object sender, EventArgs args)
        {
            var loginType = CurrentKeeperLoginType;
            var masterPassword = string.Empty;
            var username = string.Empty;
            var isPersistentWithMasterPassword = loginType == KeeperLoginType.Persistent && chkUseMasterPassword.Active;

            if (loginType == KeeperLoginType.Sso)
            {
                username = txtEnterpriseDomain.Text;
                masterPassword = string.Empty;
            }
            else if (chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // With no stored Keeper username, the My Account settings dialog opens; if it
                // reports no update, browsing stops.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.KeeperUsername))
                {
                    var userSettingsUpdated = UIService.ShowMyAccountSettings(MyAccountSettingsType.Keeper, Engine);

                    if (!userSettingsUpdated)
                        return;
                }

                username = DataSourceManager.UserSettings.KeeperUsername;
                masterPassword = DataSourceManager.UserSettings.KeeperPassword;
            }
            else
            {
                username = txtEmail.Text;
                masterPassword = txtPassword.Password;

                if ((loginType == KeeperLoginType.Standard || isPersistentWithMasterPassword) && chkAlwaysAskPassword.Active)
                {
                    // The prompted password replaces the field's value; an empty or cancelled
                    // prompt stops browsing.
                    masterPassword = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, ImageResources.DashboardKeeperLarge, null, null, true);

                    if (string.IsNullOrEmpty(masterPassword))
                        return;
                }
            }

            VaultOnline vault = null;
            IKeeperRecord[] kRecords = null;

            // Clone the current connection to have the most up to date credential settings (in case the user does not save the settings).
            var connectionWithUpToDateSettings = Connection.Clone();
            // Also empties txtPassword when always-ask is on; masterPassword was read before this,
            // so the prompted value is still used.
            SaveConnectionFromControls(connectionWithUpToDateSettings);

            // Any exception from GetAccounts ends browsing without changing the current selection.
            try
            {
                (vault, kRecords) = KeeperManager.GetAccounts(loginType, username, masterPassword, isPersistentWithMasterPassword, connectionWithUpToDateSettings);
            }
            catch
            {
                return;
            }

            if (vault == null || kRecords == null)
                return;

            // The window gets the original Connection, not the clone, along with the already
            // opened vault and records.
            var browseWindow = new SelectKeeperCredentialsWindow(vault, kRecords, loginType, username, masterPassword, isPersistentWithMasterPassword, Connection);

            try
            {
                // Only an Ok response changes txtCredentials and selectedAccountId; the finally
                // block disposes the window on every path, including the early return.
                if ((ResponseType)browseWindow.Run() != ResponseType.Ok)
                    return;

                txtCredentials.Text = browseWindow.KeeperRecordCredentials.Title;
                selectedAccountId = browseWindow.KeeperRecordCredentials.Uid;
            }
            finally
            {
                ((IDisposable)browseWindow).Dispose();
            }
        }

        /// <summary>
        /// Each of these handlers only reruns SetControlStates, so every field state is rebuilt
        /// from the current controls.
        /// </summary>
        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnAlwaysPromptList(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseMasterPasswordChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnLoginTypeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnPrivateKeyChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseMyCredentials(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
