/*
 * Edits the OnePassword credential settings of a connection through GTK widgets bound from a
 * builder definition. The constructor wraps three secret entries, then LoadSettings copies the
 * connection's credential fields into the widgets, and SetControlStates shows, hides, enables or
 * disables controls based on the selected mode, login method, host mode and check boxes. Toggle
 * handlers rerun SetControlStates so the layout follows what the user picks. OnBrowseVaults signs
 * in with either the stored account settings or the typed values and lets the user pick an entry;
 * its name, account id and vault id are kept in fields. SaveInConnection later validates all of
 * these and writes them back, returning false to reject the save.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Client.Utils;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using PasswordManagerAccess.OnePassword;
using UI = Client.Utils.WidgetUtils;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Registered as the editor for the OnePassword credential resolver type descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.OnePasswordCredentialResolverConnectionTypeDescriptor))]
    public class OnePasswordCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the list-store column that holds each row's enum value. CurrentMode,
        /// CurrentHostMode and CurrentRegion all cast the value read from this column, so every
        /// store must keep the enum in this position.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Shown in place of both frames when the mode is Integrated or Manual, the two modes this
        /// view offers no editing for.
        /// </summary>
        [Builder.Object] private readonly Label lblFeatureNotSupported;

        /// <summary>
        /// Mode selector whose choice drives which frame SetControlStates shows and which branch
        /// SaveInConnection takes.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly ListStore storeMode;

#region Web
        [Builder.Object] private readonly Frame frameWeb;
        [Builder.Object] private readonly Grid grid;
        [Builder.Object] private readonly Label lblRegion;
        [Builder.Object] private readonly Label lblUrl;
        [Builder.Object] private readonly Label lblUserName;
        [Builder.Object] private readonly Label lblWebPassword;
        [Builder.Object] private readonly Label lblSecretKey;
        [Builder.Object] private readonly Label lblWebTitle;
        [Builder.Object] private readonly Label lblWebUuid;
        [Builder.Object] private readonly ComboBox cbHostMode;
        [Builder.Object] private readonly ComboBox cbRegion;
        [Builder.Object] private readonly ComboBox cbLoginMethod;
        [Builder.Object] private readonly ListStore storeHostMode;
        [Builder.Object] private readonly ListStore storeRegion;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly Entry txtWebUsername;
        [Builder.Object] private readonly Entry txtWebTitle;
        [Builder.Object] private readonly Entry txtDomainSearchField;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkAlwaysAskWebPassword;
        [Builder.Object] private readonly CheckButton chkWebAlwaysPromptWithList;
        [Builder.Object] private readonly Button butWebPasswordVisibility;
        [Builder.Object] private readonly Button butWebTitle;
        /// <summary>
        /// Widgets in this size group are shown only for the ServiceAccount login method, and those
        /// in sgWebDefault only for Email; SetControlStates toggles each group as a whole.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgWebServiceAccount;
        [Builder.Object] private readonly SizeGroup sgWebDefault;

        /// <summary>
        /// These secret entries are not bound by attribute. The constructor builds each one around
        /// a raw builder object and its own visibility button.
        /// </summary>
        private readonly Client.Views.Controls.PasswordEntry txtWebPassword;
        private readonly Client.Views.Controls.PasswordEntry txtWebSecretKey;
        private readonly Client.Views.Controls.PasswordEntry txtServiceAccountToken;

        /// <summary>
        /// Account id of the entry picked in OnBrowseVaults. No widget shows it; SaveInConnection
        /// requires it unless the prompt-with-list box is checked.
        /// </summary>
        private string WebAccountId { get; set; }

        /// <summary>
        /// Selected login method, read fresh on every access so it always matches the combo box.
        /// </summary>
        private OnePasswordLoginMethod CurrentLoginMethod => WidgetUtils.GetSelectedValue<OnePasswordLoginMethod>(cbLoginMethod, -1);
        /// <summary>
        /// Vault of the picked entry, filled by LoadSettings and OnBrowseVaults and saved only when
        /// prompt-with-list is off.
        /// </summary>
        private string selectedVaultID = string.Empty;
        /// <summary>
        /// Id passed to every login and saved with the connection. When it is blank it is generated
        /// on demand, either in OnBrowseVaults or in SaveInConnection, and then reused.
        /// </summary>
        private string onePasswordWebUUID = string.Empty;
#endregion

#region Integrated
        [Builder.Object] private readonly Frame frameIntegrated;
        [Builder.Object] private readonly Entry txtOnePasswordDatabase;
        [Builder.Object] private readonly Entry txtTitleIntegrated;
        [Builder.Object] private readonly Button butTitleIntegrated;
#endregion

        private OnePasswordModeType CurrentMode {
            get {
                // With no active row this returns the enum's default value, so an empty selection
                // reads as that value rather than failing.
                return cbMode.GetActiveIter(out var iter) ? (OnePasswordModeType) storeMode.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default;
            }
        }

        private OnePasswordWebHostMode CurrentHostMode {
            get {
                // Same lookup as CurrentMode; with no active row it falls back to the enum
                // default.
                return cbHostMode.GetActiveIter(out var iter) ? (OnePasswordWebHostMode) storeHostMode.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default;
            }
        }

        private OnePasswordWebEndpoint CurrentRegion {
            get {
                // Same lookup as CurrentMode; with no active row it falls back to the enum
                // default.
                return cbRegion.GetActiveIter(out var iter) ? (OnePasswordWebEndpoint) storeRegion.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default;
            }
        }

        public OnePasswordCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The password and secret-key entries are tied to the connection through
            // TouchConnection; the token entry built below is not.
            txtWebPassword = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtWebPassword"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butWebPasswordVisibility"))){TouchConnection = Connection};
            txtWebSecretKey = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtWebSecretKey"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butKeyVisibility"))){TouchConnection = Connection};
            // The secret key's visibility button is offered only to administrators or on private
            // connections.
            txtWebSecretKey.ShowVisibilityWidget(Engine.Context.IsAdministrator || Connection.IsPrivate);

            txtServiceAccountToken = new Client.Views.Controls.PasswordEntry(Builder.GetRawOwnedObject("txtServiceAccountToken"), new Client.Views.Controls.PasswordVisibilityButton(Builder.GetRawOwnedObject("butTokenVisibility")));

            // LoadSettings has to come first, because SetControlStates derives every visibility
            // and sensitivity from the combo boxes and check boxes it fills.
            LoadSettings();
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For any other credential type this view has nothing to save and never blocks the
            // save.
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.OnePassword)
            {
                return true;
            }

            var mode = CurrentMode;
            // The mode is written before any validation below, and it is written in every branch.
            connectionToSave.Credentials.OnePasswordMode = mode;

            switch (mode)
            {
                // Integrated mode clears the database, password, name and uuid fields.
                case OnePasswordModeType.Integrated:
                    {
                        connectionToSave.Credentials.OnePasswordDatabase = string.Empty;
                        connectionToSave.Credentials.OnePasswordDatabasePassword = string.Empty;
                        connectionToSave.Credentials.OnePasswordName = string.Empty;
                        connectionToSave.Credentials.OnePasswordUuid = string.Empty;
                        break;
                    }
                // Manual mode resets LastPassName, the web filler port and the browser choice to
                // fixed values.
                case OnePasswordModeType.Manual:
                    {
                        connectionToSave.Credentials.LastPassName = string.Empty;
                        connectionToSave.Credentials.WebFillerPort = 9999;
                        connectionToSave.Credentials.WebBrowserApplication = WebBrowserApplication.Default;
                        break;
                    }
                case OnePasswordModeType.Web:
                    {
                        var hostMode = CurrentHostMode;
                        // A custom host URL is checked first; if it is invalid, the save stops
                        // before the login fields are examined.
                        if (hostMode == OnePasswordWebHostMode.Custom && !ValidationHelper.IsValidWebUrlWithMessage(txtUrl.Text, false))
                        {
                            return false;
                        }

                        var loginMethod = WidgetUtils.GetSelectedValue<OnePasswordLoginMethod>(cbLoginMethod, -1);
                        connectionToSave.Credentials.OnePasswordLoginMethod = loginMethod;
                        // For Email, the username and secret key are required unless account
                        // settings are used. The password is also excused when always-ask is on.
                        // Example: username set, password empty, always-ask checked, key set, so
                        // every check passes.
                        if (loginMethod == OnePasswordLoginMethod.Email)
                        {
                            if (string.IsNullOrEmpty(txtWebUsername.Text) && chkUseMyAccountSettings.Active == false)
                            {
                                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtWebUsername);
                                return false;
                            }

                            if (string.IsNullOrEmpty(txtWebPassword.Password) && chkAlwaysAskWebPassword.Active == false && chkUseMyAccountSettings.Active == false)
                            {
                                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtWebPassword);
                                return false;
                            }

                            if (string.IsNullOrEmpty(txtWebSecretKey.Password) && chkUseMyAccountSettings.Active == false)
                            {
                                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheSecretKeyIsRequired, txtWebSecretKey);
                                return false;
                            }
                        }
                        else
                        {
                            // The token is saved only in this branch, so switching to Email leaves
                            // any previously stored token in place.
                            if (string.IsNullOrEmpty(txtServiceAccountToken.Password) && chkUseMyAccountSettings.Active == false)
                            {
                                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheTokenIsRequired, txtServiceAccountToken);
                                return false;
                            }
                            connectionToSave.Credentials.OnePasswordServiceAccountToken = txtServiceAccountToken.Password;
                        }

                        // An entry must have been picked through OnBrowseVaults unless the list is
                        // to be shown at every prompt.
                        if (string.IsNullOrEmpty(WebAccountId) && chkWebAlwaysPromptWithList.Active == false)
                        {
                            Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(MsgResources.RequiredOnePasswordEntryName);
                            return false;
                        }

                        connectionToSave.Credentials.OnePasswordWebHostMode = hostMode;
                        switch (hostMode)
                        {
                            // Standard hosting saves the region and clears the URL. Custom saves
                            // the URL and resets the endpoint to Standard, so only one of the two
                            // is meaningful.
                            case OnePasswordWebHostMode.Standard:
                                {
                                    connectionToSave.Credentials.OnePasswordWebEndpoint = CurrentRegion;
                                    connectionToSave.Credentials.OnePasswordWebUrl = string.Empty;
                                    break;
                                }
                            case OnePasswordWebHostMode.Custom:
                                {
                                    // Templates and default settings may leave the URL empty;
                                    // every other connection must supply it.
                                    if (!IsTemplateOrDefaultSettingsMode && string.IsNullOrEmpty(txtUrl.Text))
                                    {
                                        Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                                        return false;
                                    }

                                    connectionToSave.Credentials.OnePasswordWebEndpoint = OnePasswordWebEndpoint.Standard;
                                    connectionToSave.Credentials.OnePasswordWebUrl = txtUrl.Text;
                                    break;
                                }
                        }

                        // With account settings on, the per-connection username, key and password
                        // are blanked rather than kept.
                        if (chkUseMyAccountSettings.Active)
                        {
                            connectionToSave.Credentials.OnePasswordUsername = string.Empty;
                            connectionToSave.Credentials.OnePasswordSecretKey = string.Empty;
                            connectionToSave.Credentials.OnePasswordDatabasePassword = string.Empty;
                        }
                        else
                        {
                            connectionToSave.Credentials.OnePasswordUsername = txtWebUsername.Text;
                            connectionToSave.Credentials.OnePasswordSecretKey = txtWebSecretKey.Password;
                            // When always-ask is on, the password is stored empty so it is asked
                            // for each time.
                            connectionToSave.Credentials.OnePasswordDatabasePassword = chkAlwaysAskWebPassword.Active ? string.Empty : txtWebPassword.Password;
                        }

                        connectionToSave.Credentials.OnePasswordAlwaysPromptForPassword = chkAlwaysAskWebPassword.Active;
                        connectionToSave.Credentials.PromptForCredential = chkWebAlwaysPromptWithList.Active;
                        // With prompt-with-list on, the entry name, account id and vault id are
                        // not kept.
                        connectionToSave.Credentials.OnePasswordAccountName = chkWebAlwaysPromptWithList.Active ? string.Empty : txtWebTitle.Text;
                        connectionToSave.Credentials.OnePasswordAccountId = chkWebAlwaysPromptWithList.Active ? string.Empty : WebAccountId;
                        connectionToSave.Credentials.OnePasswordVaultID = chkWebAlwaysPromptWithList.Active ? string.Empty : selectedVaultID;
                        // After a save the uuid is never blank; it reuses the one from
                        // LoadSettings or OnBrowseVaults, or generates one here.
                        connectionToSave.Credentials.OnePasswordUuid = string.IsNullOrWhiteSpace(onePasswordWebUUID) ? PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid() : onePasswordWebUUID;
                        // The flag is stored only if the box is both checked and sensitive, and
                        // the policy allows account settings. In view mode the box is insensitive,
                        // so the flag saves as false.
                        connectionToSave.Credentials.OnePasswordUseMyAccountSettings = chkUseMyAccountSettings is { Active: true, Sensitive: true } && PolicyManager.Policy.DisableMyAccountSettings == false;
                        connectionToSave.Credentials.LastPassName = string.Empty;
                        connectionToSave.Credentials.WebFillerPort = 9999;
                        connectionToSave.Credentials.WebBrowserApplication = WebBrowserApplication.Default;
                        connectionToSave.Credentials.OnePasswordWebDomainField = txtDomainSearchField.Text;
                        break;
                    }
            }

            return true;
        }

        private void LoadSettings()
        {
            // Each combo box is filled with its localized values and the row matching the stored
            // setting is selected.
            UI.PopulateLocalized(cbMode, value => value == Connection.Credentials.OnePasswordMode);
            UI.PopulateLocalized(cbHostMode, value => value == Connection.Credentials.OnePasswordWebHostMode);
            UI.PopulateLocalized(cbRegion, value => value == Connection.Credentials.OnePasswordWebEndpoint);
            UI.PopulateLocalized(cbLoginMethod, obj => obj == Connection.Credentials.OnePasswordLoginMethod);
            txtUrl.Text = Connection.Credentials.OnePasswordWebUrl;
            txtWebUsername.Text = Connection.Credentials.OnePasswordUsername;
            txtWebPassword.Password = Connection.Credentials.OnePasswordDatabasePassword;
            chkAlwaysAskWebPassword.Active = Connection.Credentials.OnePasswordAlwaysPromptForPassword;
            chkWebAlwaysPromptWithList.Active = Connection.Credentials.PromptForCredential;
            // The policy overrides the stored flag, so the box loads unchecked whenever account
            // settings are disabled.
            chkUseMyAccountSettings.Active = Connection.Credentials.OnePasswordUseMyAccountSettings && PolicyManager.Policy.DisableMyAccountSettings == false;
            txtWebTitle.Text = Connection.Credentials.OnePasswordAccountName;
            WebAccountId = Connection.Credentials.OnePasswordAccountId;
            selectedVaultID = Connection.Credentials.OnePasswordVaultID;
            txtWebSecretKey.Password = Connection.Credentials.OnePasswordSecretKey;
            onePasswordWebUUID = Connection.Credentials.OnePasswordUuid;
            txtDomainSearchField.Text = Connection.Credentials.OnePasswordWebDomainField;
            txtServiceAccountToken.Password = Connection.Credentials.OnePasswordServiceAccountToken;
        }

        /// <summary>
        /// Rerunning SetControlStates keeps the password entry and its label in step with the
        /// always-ask box.
        /// </summary>
        private void OnAskPasswordToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowseDatabase(object sender, EventArgs args)
        {
        }

        private void OnBrowseKeyItem(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Collects login credentials, opens a session on the chosen host, then shows an entry
        /// picker whose result fills the title, account id and vault fields.
        /// </summary>
        private void OnBrowseVaults(object sender, EventArgs args)
        {
            string loginMethodAccount, loginMethodPassword, loginMethodSecretKey;
            OnePasswordLoginMethod loginMethod;
            OnePasswordWebEndpoint accountType;
            string loginUUID;

            if (chkUseMyAccountSettings.Active == true && PolicyManager.Policy.DisableMyAccountSettings == false)
            {
                    // The account settings are loaded from the user's chosen save location.
                    var settings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.OnePasswordSaveLocation, Engine);

                    if (settings.OnePasswordLoginMethod == OnePasswordLoginMethod.Email)
                    {
                        // For Email, a missing username, a missing key, or a missing password that
                        // is not kept in memory opens the account settings dialog. Cancelling it
                        // aborts the browse; otherwise the settings are read again.
                        if (String.IsNullOrEmpty(settings.OnePasswordUsername) ||
                            (String.IsNullOrEmpty(settings.OnePasswordPassword) && !settings.OnePasswordKeepPasswordInMemory) ||
                            String.IsNullOrEmpty(settings.OnePasswordSecretKey))
                        {
                            if (!UIManager.ShowMyAccountSettings(MyAccountSettingsType.OnePassword, Engine))
                            {
                                return;
                            }

                            settings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.OnePasswordSaveLocation, Engine);
                        }
                    }

                    loginMethod = settings.OnePasswordLoginMethod;
                    loginMethodAccount = settings.OnePasswordUsername;
                    loginMethodPassword = settings.OnePasswordPassword;
                    loginMethodSecretKey = settings.OnePasswordSecretKey;

                    if (settings.OnePasswordKeepPasswordInMemory)
                    {
                        // When the password is kept in memory, the in-memory fields are set up for
                        // this connection first; if that fails the browse stops.
                        if (!InMemoryFieldManager.SetupInMemoryFields(Connection))
                        {
                            return;
                        }

                        // The in-memory value stored under this fixed key replaces the password
                        // read from the settings.
                        loginMethodPassword = InMemoryFieldManager.GetInMemoryFieldValue("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
                    }
            }
            else
            {
                loginMethod = WidgetUtils.GetSelectedValue<OnePasswordLoginMethod>(cbLoginMethod, -1);
                loginMethodAccount = txtWebUsername.Text;
                // The password comes from a prompt when always-ask is on. Otherwise it is the
                // typed password for Email or the token for a service account, and it is passed in
                // the same password slot.
                loginMethodPassword = chkAlwaysAskWebPassword.Active
                    ? Daldevel.RemoteDesktopManager.Managers.UIManager.ShowLoginPassword(UIResources.gbOnePasswordPassword, ImageResources.CredentialOnePasswordLarge)
                    : (loginMethod == OnePasswordLoginMethod.Email ? txtWebPassword.Password : txtServiceAccountToken.Password);
                loginMethodSecretKey = txtWebSecretKey.Password;
            }
                
            accountType = CurrentRegion;
            // The generated uuid is kept in the field, so a later SaveInConnection stores the same
            // id used for this login.
            if (string.IsNullOrWhiteSpace(onePasswordWebUUID))
            {
                onePasswordWebUUID = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
            }
            loginUUID = onePasswordWebUUID;

            Session onePasswordClient = null;
            // A host mode matching neither case leaves the session null, which is reported below
            // as a failure.
            switch (CurrentHostMode)
            {
                case OnePasswordWebHostMode.Standard:
                {
                    onePasswordClient = OnePasswordManager.Initialize(loginMethodAccount, loginMethodPassword, loginMethodSecretKey, loginUUID, accountType, loginMethod);
                    break;
                }
                case OnePasswordWebHostMode.Custom:
                {
                    // Unlike SaveInConnection, browsing always needs a URL, even in template mode.
                    if (string.IsNullOrEmpty(txtUrl.Text))
                    {
                        Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return;
                    }

                    onePasswordClient = OnePasswordManager.Initialize(loginMethodAccount, loginMethodPassword, loginMethodSecretKey, loginUUID, txtUrl.Text, loginMethod);
                    break;
                }
            }

            // A null session means the login could not be completed; an error naming OnePassword
            // is shown and nothing changes.
            if (onePasswordClient == null)
            {
                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowErrorMessage(String.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_OnePassword));
                return;
            }

            // The picker receives the manager's vault list together with the open session.
            // Cancelling leaves the title, account id and vault id untouched.
            var answer = Kernel.UIService.ShowSelectOnePasswordWebEntry(OnePasswordManager.Vaults, onePasswordClient);
            if (!answer.Canceled)
            {
                txtWebTitle.Text = answer.Account.Name;
                WebAccountId = answer.Account.Id;
                selectedVaultID = answer.VaultID;
            }
        }

        /// <summary>
        /// Recomputes every visibility and sensitivity from the current widget values, so it can be
        /// called at any time without depending on earlier state.
        /// </summary>
        private void SetControlStates()
        {
            switch (CurrentMode)
            {
                case OnePasswordModeType.Integrated:
                    lblFeatureNotSupported.Visible = true;
                    frameIntegrated.Visible = false;
                    frameWeb.Visible = false;
                    break;
                case OnePasswordModeType.Manual:
                    lblFeatureNotSupported.Visible = true;
                    frameIntegrated.Visible = false;
                    frameWeb.Visible = false;
                    break;
                case OnePasswordModeType.Web:
                    lblFeatureNotSupported.Visible = false;
                    frameIntegrated.Visible = false;
                    frameWeb.Visible = true;
                    break;
            }

            // The login method and token can be edited only outside view mode and while account
            // settings are not in use.
            cbLoginMethod.Sensitive
                = txtServiceAccountToken.Sensitive
                    = IsViewMode == false && chkUseMyAccountSettings.Active == false;

            var loginMethod = CurrentLoginMethod;
            // Both groups are always evaluated, so exactly one of them is visible for Email or
            // ServiceAccount, and neither for any other value.
            sgWebDefault.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.Email);
            sgWebServiceAccount.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.ServiceAccount);

            // The policy hides the box entirely, while view mode only disables it.
            chkUseMyAccountSettings.Visible = PolicyManager.Policy.DisableMyAccountSettings == false;
            chkUseMyAccountSettings.Sensitive = IsViewMode == false;
            txtWebPassword.Sensitive = IsViewMode == false && chkAlwaysAskWebPassword.Active == false && chkUseMyAccountSettings.Active == false;
            txtWebUsername.Sensitive = IsViewMode == false && chkUseMyAccountSettings.Active == false;
            chkAlwaysAskWebPassword.Sensitive = IsViewMode == false && chkUseMyAccountSettings.Active == false;
            // The secret key's sensitivity ignores view mode and depends only on the
            // account-settings box.
            txtWebSecretKey.Sensitive = chkUseMyAccountSettings.Active == false;
            // Each label copies its entry's computed sensitivity, so it must be set after that
            // entry.
            lblWebPassword.Sensitive = txtWebPassword.Sensitive;
            lblUserName.Sensitive = txtWebUsername.Sensitive;
            lblSecretKey.Sensitive = txtWebSecretKey.Sensitive;
            cbMode.Sensitive = IsViewMode == false;
            frameIntegrated.Sensitive = IsViewMode == false;
            frameWeb.Sensitive = IsViewMode == false;
            // With always-ask on there is no stored password to reveal, so the visibility button
            // is disabled.
            butWebPasswordVisibility.Sensitive = chkAlwaysAskWebPassword.Active == false;
            // The entry picker and its title label are disabled while the list is shown at every
            // prompt, since no fixed entry is saved then.
            butWebTitle.Sensitive = chkWebAlwaysPromptWithList.Active == false;
            lblWebTitle.Sensitive = butWebTitle.Sensitive;

            // Standard hosting shows the region selector and Custom shows the URL field; any other
            // value hides both.
            var webMode = CurrentHostMode;
            lblUrl.Visible = webMode == OnePasswordWebHostMode.Custom;
            txtUrl.Visible = webMode == OnePasswordWebHostMode.Custom;
            lblRegion.Visible = webMode == OnePasswordWebHostMode.Standard;
            cbRegion.Visible = webMode == OnePasswordWebHostMode.Standard;
        }

        /// <summary>
        /// Signal-handler overload with the event signature that simply forwards to the
        /// parameterless version.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

    }
}
