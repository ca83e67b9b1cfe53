/*
 * Edits a connection's credentials that are resolved from Secret Server over its REST interface.
 * It covers the server address, how the user signs in, how the secret is looked up and which of
 * its fields are read. The constructor wraps the two password widgets, fills every widget from the
 * connection through LoadSettings, and then disables the notebook when the resolver is not
 * licensed. SaveInConnection runs CanSave first and writes the widgets back only if it passes,
 * storing empty strings for values that the chosen sign-in, lookup method or credential mode makes
 * irrelevant. The combo box handlers show the panels for the selected lookup method and mode, and
 * the browse handler signs in to the server and keeps the picked secret's template, name and id.
 */
using System;
using Client.Decorations;
using Client.Shortcuts;
using Client.Shortcuts.Keys;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.Common;
using Client.Views.Controls;
using Daldevel.CSharpExtensions;
using Daldevel.GtkExtensions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Runtime.CompilerServices;
using Core;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(SecretServerRestCredentialResolverConnectionTypeDescriptor))]
    public class SecretServerRestCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column of each combo box's list store that holds the enum value; the three properties
        /// below and the change handlers cast that column to their own enum type.
        /// </summary>
        private const int COMBOBOX_VALUE = 1;

        #region Widgets

        [UI] private readonly Box boxInvalidLicense;
        [UI] private readonly Gtk.Image imgError;
        [UI] private readonly Label lblInvalidLicense;
        [UI] private readonly Notebook notebook;
        [UI] private readonly Entry txtUrl;
        [UI] private readonly CheckButton chkUseMyAccountSettings;
        [UI] private readonly CheckButton chkUseWindowsAuthentication;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtDomain;
        [UI] private readonly CheckButton chkAlwaysAskPassword;
        [UI] private readonly ComboBox cbTwoFactorMode;
        [UI] private readonly ListStore storeTwoFactorMode;
        [UI] private readonly Gtk.Image imgTwoFactor;
        [UI] private readonly SizeGroup sgMyAccountSettings;
        [UI] private readonly SizeGroup sgPassword;
        /// <summary>
        /// Built in the constructor from raw builder objects instead of being bound through the UI
        /// attribute, so it is assigned only there.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [UI] private readonly ComboBox cbLookUp;
        [UI] private readonly ListStore storeLookUp;
        [UI] private readonly Stack stack;
        [UI] private readonly Entry txtTemplate;
        [UI] private readonly Entry txtName;
        [UI] private readonly SizeGroup sgTemplate;
        [UI] private readonly Entry txtSecretName;
        [UI] private readonly CheckButton chkExactMatch;
        [UI] private readonly ComboBox cbMode;
        [UI] private readonly ListStore storeMode;
        [UI] private readonly Grid gridMode;
        [UI] private readonly Entry txtUsernameCredential;
        [UI] private readonly Entry txtDomainCredential;
        private readonly PasswordEntry txtPasswordCredential;
        [UI] private readonly CheckButton chkTrim;
        [UI] private readonly Entry txtUsernameField;
        [UI] private readonly Entry txtDomainField;
        [UI] private readonly Entry txtPasswordField;

        #endregion

        /// <summary>
        /// Id of the picked secret. It has no widget of its own: LoadSettings reads it, a browse
        /// replaces it, and SaveInConnection writes it back for Template lookup, where CanSave
        /// requires it to be non-empty.
        /// </summary>
        private string secretId;

        /// <summary>
        /// Reads the value column of the active row; with no active row the mode counts as None.
        /// </summary>
        private SecretServerTwoFactorMode TwoFactorMode
        {
            get
            {
                if (!this.cbTwoFactorMode.GetActiveIter(out TreeIter iter))
                {
                    return SecretServerTwoFactorMode.None;
                }

                return (SecretServerTwoFactorMode)this.storeTwoFactorMode.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// With no active row this falls back to Template, which means CanSave then demands a
        /// secret id.
        /// </summary>
        private SecretServerCredentialMethod CredentialMethod
        {
            get
            {
                if (!this.cbLookUp.GetActiveIter(out TreeIter iter))
                {
                    return SecretServerCredentialMethod.Template;
                }

                return (SecretServerCredentialMethod)this.storeLookUp.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// With no active row the mode counts as Standard, so the private-key fields are saved
        /// empty.
        /// </summary>
        private SecretServerCredentialMode CredentialMode
        {
            get
            {
                if (!this.cbMode.GetActiveIter(out TreeIter iter))
                {
                    return SecretServerCredentialMode.Standard;
                }

                return (SecretServerCredentialMode)this.storeMode.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        public SecretServerRestCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            this.lblInvalidLicense.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.SecretServerCredentialsResolver);
            this.imgError.Pixbuf = ImageResources.ErrorLarge;

            // Both password entries are paired with their visibility buttons from the builder and
            // tied to the connection through TouchConnection.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"))) { TouchConnection = this.Connection };
            this.txtPasswordCredential = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPasswordCredential"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordCredentialVisibility"))) { TouchConnection = this.Connection };

            // Runs after the password entries are created because it sets their Password values.
            this.LoadSettings();

            // The licence check comes after loading, so an unlicensed view still shows the stored
            // values but the whole notebook is disabled.
            this.boxInvalidLicense.Visible = !RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SecretServerCredentialsResolver);
            this.notebook.Sensitive = !this.boxInvalidLicense.Visible;
            // When policy hides this option, LoadSettings has already cleared it, so a later save
            // stores false.
            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A failed check returns false before anything is written, leaving connectionToSave
            // unchanged.
            if (!this.CanSave())
            {
                return false;
            }

            connectionToSave.Credentials.SecretServerWebUrl = this.txtUrl.Text;
            // Username and domain are kept only for typed-in credentials. With either the
            // account-settings option or Windows authentication checked, both are saved as empty
            // strings whatever the text boxes hold.
            connectionToSave.Credentials.SecretServerUsername = this.chkUseMyAccountSettings.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : this.txtUsername.Text;
            connectionToSave.Credentials.SecretServerDomain = this.chkUseMyAccountSettings.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : this.txtDomain.Text;
            // The password is also blanked when the user is to be asked for it each time.
            connectionToSave.Credentials.SecretServerPassword = this.chkUseMyAccountSettings.Active || this.chkAlwaysAskPassword.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : this.txtPassword.Password;
            connectionToSave.Credentials.SecretServerUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            // The account-settings option overrides Windows authentication, and Windows
            // authentication overrides asking for the password. For example, with both account
            // settings and Windows authentication checked, Windows authentication is saved as
            // false and the two-factor mode comes from the combo box.
            connectionToSave.Credentials.SecretServerAlwaysAskPassword = this.chkAlwaysAskPassword.Active && !this.chkUseWindowsAuthentication.Active;
            connectionToSave.Credentials.SecretServerTwoFactorMode = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active ? SecretServerTwoFactorMode.None : this.TwoFactorMode;
            connectionToSave.Credentials.SecretServerUseWindowsAuthentication = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active;

            SecretServerCredentialMethod method = this.CredentialMethod;

            connectionToSave.Credentials.SecretServerCredentialMethod = method;
            // Template, name and secret id belong only to Template lookup, while filter and exact
            // match belong only to NameSearch; for Script lookup all five are cleared.
            connectionToSave.Credentials.SecretServerTemplate = method != SecretServerCredentialMethod.Template ? string.Empty : this.txtTemplate.Text;
            connectionToSave.Credentials.SecretServerName = method != SecretServerCredentialMethod.Template ? string.Empty : this.txtName.Text;
            connectionToSave.Credentials.SecretServerSecretId = method != SecretServerCredentialMethod.Template ? string.Empty : this.secretId;
            connectionToSave.Credentials.SecretServerFilter = method != SecretServerCredentialMethod.NameSearch ? string.Empty : this.txtSecretName.Text;
            connectionToSave.Credentials.SecretServerSearchIsExactMatch = method == SecretServerCredentialMethod.NameSearch && this.chkExactMatch.Active;

            SecretServerCredentialMode mode = this.CredentialMode;

            connectionToSave.Credentials.SecretServerCredentialMode = mode;
            // The extra username, domain and password apply only in PrivateKey mode; any other
            // mode saves them empty.
            connectionToSave.Credentials.SecretServerPrivateKeyModeUsername = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : this.txtUsernameCredential.Text;
            connectionToSave.Credentials.SecretServerPrivateKeyModeDomain = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : this.txtDomainCredential.Text;
            connectionToSave.Credentials.SecretServerPrivateKeyModePassword = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : this.txtPasswordCredential.Password;

            // These four settings are saved whatever lookup method and mode are chosen.
            connectionToSave.Credentials.SecretServerTrimMachineDomainAfterFirstDot = this.chkTrim.Active;
            connectionToSave.Credentials.SecretServerUsernameField = this.txtUsernameField.Text;
            connectionToSave.Credentials.SecretServerDomainField = this.txtDomainField.Text;
            connectionToSave.Credentials.SecretServerPasswordField = this.txtPasswordField.Text;

            return true;
        }

        private void LoadSettings()
        {
            this.txtUrl.Text = this.Connection.Credentials.SecretServerWebUrl;
            this.txtUsername.Text = this.Connection.Credentials.SecretServerUsername;
            this.txtDomain.Text = this.Connection.Credentials.SecretServerDomain;
            this.txtPassword.Password = this.Connection.Credentials.SecretServerPassword;

            // A policy that disables account settings clears the check box even when the
            // connection had it set.
            this.chkUseMyAccountSettings.Active = this.Connection.Credentials.SecretServerUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.chkUseWindowsAuthentication.Active = this.Connection.Credentials.SecretServerUseWindowsAuthentication;
            this.chkAlwaysAskPassword.Active = this.Connection.Credentials.SecretServerAlwaysAskPassword;
            // Each combo box is filled with localized entries, with a predicate that matches the
            // value stored on the connection.
            this.cbTwoFactorMode.PopulateLocalized(value => value == this.Connection.Credentials.SecretServerTwoFactorMode);
            this.cbLookUp.PopulateLocalized(value => value == this.Connection.Credentials.SecretServerCredentialMethod);
            this.txtTemplate.Text = this.Connection.Credentials.SecretServerTemplate;
            this.txtName.Text = this.Connection.Credentials.SecretServerName;
            // Kept in a field, so it survives until it is saved or replaced by a browse.
            this.secretId = this.Connection.Credentials.SecretServerSecretId;
            this.txtSecretName.Text = this.Connection.Credentials.SecretServerFilter;
            this.chkExactMatch.Active = this.Connection.Credentials.SecretServerSearchIsExactMatch;
            this.cbMode.PopulateLocalized(value => value == this.Connection.Credentials.SecretServerCredentialMode);
            this.txtUsernameCredential.Text = this.Connection.Credentials.SecretServerPrivateKeyModeUsername;
            this.txtDomainCredential.Text = this.Connection.Credentials.SecretServerPrivateKeyModeDomain;
            this.txtPasswordCredential.Password = this.Connection.Credentials.SecretServerPrivateKeyModePassword;
            this.chkTrim.Active = this.Connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot;
            this.txtUsernameField.Text = this.Connection.Credentials.SecretServerUsernameField;
            this.txtDomainField.Text = this.Connection.Credentials.SecretServerDomainField;
            this.txtPasswordField.Text = this.Connection.Credentials.SecretServerPasswordField;
        }

        private bool CanSave()
        {
            // Checks apply only when the connection's credential type is this resolver; any other
            // type saves without validation.
            if (this.Connection.Credentials.CredentialType != CredentialResolverConnectionType.SecretServerCredentialsResolver)
            {
                return true;
            }

            // An unlicensed resolver blocks saving, and no validation message is shown from this
            // method.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SecretServerCredentialsResolver, true))
            {
                return false;
            }

            // Each failing check shows one message and stops, so only the first problem is
            // reported.
            if (string.IsNullOrEmpty(this.txtUrl.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // secretId is filled only from the stored connection or by browsing, so typing a
            // template or name alone does not satisfy Template lookup.
            if (this.CredentialMethod == SecretServerCredentialMethod.Template && string.IsNullOrEmpty(this.secretId))
            {
                UIService.ShowValidationMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);
                return false;
            }

            if (this.CredentialMethod == SecretServerCredentialMethod.NameSearch && String.IsNullOrEmpty(this.txtSecretName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                return false;
            }

            return true;
        }

        private void OnHelp(object sender, EventArgs args)
        {
            // Opens the help page through the tracking manager, tagged with the help campaign.
            TrackingManager.OpenUrl("https://help.example/redirection/secret-server-credentials", TrackingManager.CampaignHelp);
        }

        private void OnTemplateBrowse(object sender, EventArgs args)
        {
            // Uses the current, unsaved widget values, so a secret can be browsed before the
            // settings are saved.
            string webUrl = this.txtUrl.Text;

            string username = this.txtUsername.Text;
            string domain = this.txtDomain.Text;
            string password = this.txtPassword.Password;

            // Same precedence as SaveInConnection: account settings turn Windows authentication
            // off, and Windows authentication forces two-factor to None.
            bool useWindowsAuth = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active;
            SecretServerTwoFactorMode twoFactorMode = useWindowsAuth ? SecretServerTwoFactorMode.None : this.TwoFactorMode;

            // checkIn is true only for typed-in credentials with always-ask-password checked.
            bool checkIn = !useWindowsAuth && !this.chkUseMyAccountSettings.Active && this.chkAlwaysAskPassword.Active;

            // When account settings are chosen, the user's own Secret Server credentials replace
            // the typed ones. If the stored username or password is empty, the account settings
            // dialog is shown, and a false result ends the browse. Afterwards the values are read
            // again from the user settings.
            if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerPassword))
                {
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.SecretServerSettings, this.Engine))
                    {
                        return;
                    }
                }

                username = DataSourceManager.UserSettings.SecretServerUsername;
                domain = DataSourceManager.UserSettings.SecretServerDomain;
                password = DataSourceManager.UserSettings.SecretServerPassword;
            }

            var secretServerConfiguration = new SecretServerConfiguration(webUrl, username, domain, password.ToSecureString(), twoFactorMode, checkIn, useWindowsAuth);
            var reader = SecretServerManager.InitializeReader(secretServerConfiguration);

            try
            {
                // Sign-in happens before the selection dialog. A user cancellation ends quietly,
                // any other exception shows its message, and in both cases no field changes.
                reader.Authenticate(false);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }
            catch (Exception exception)
            {
                UIService.ShowErrorMessage(exception.Message);
                return;
            }

            // The selection dialog browses with the already signed-in reader.
            var dialogResult = UIService.ShowSelectSecretServerRestEntry(reader);

            if (dialogResult.Canceled)
            {
                return;
            }

            // Only a confirmed selection replaces template, name and secretId; the id is kept as
            // the string form of the returned ID.
            this.txtTemplate.Text = dialogResult.SecretTemplateName;
            this.txtName.Text = dialogResult.Name;
            this.secretId = dialogResult.ID.ToString();
        }

        private void OnModeChange(object sender, EventArgs args)
        {
            // Without an active row the grid keeps its current visibility.
            if (!this.cbMode.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            // The private-key grid is shown only in PrivateKey mode, the same mode in which
            // SaveInConnection keeps those fields.
            this.gridMode.Visible = (SecretServerCredentialMode)this.storeMode.GetValue(iter, COMBOBOX_VALUE) == SecretServerCredentialMode.PrivateKey;
        }

        private void OnLookUpChange(object sender, EventArgs args)
        {
            if (!this.cbLookUp.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            SecretServerCredentialMethod method = (SecretServerCredentialMethod)this.storeLookUp.GetValue(iter, COMBOBOX_VALUE);

            // Script lookup has no panel of its own, so the whole stack is hidden.
            if (method == SecretServerCredentialMethod.Script)
            {
                this.stack.Visible = false;
                return;
            }

            this.stack.Visible = true;
            // Template shows the "template" page and any other method shows the "name" page,
            // switched without animation.
            this.stack.SetVisibleChildFull(method == SecretServerCredentialMethod.Template ? "template" : "name", StackTransitionType.None);
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            // Fills only the sign-in password, not the private-key one; an empty or null result
            // leaves it unchanged.
            string password = UIService.ShowPasswordGenerator(true);

            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            this.txtPassword.Password = password;
        }
    }
}
