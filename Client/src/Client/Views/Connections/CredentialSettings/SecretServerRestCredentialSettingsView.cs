/*
 * Edits a connection's vault credential settings in a Gtk form. LoadSettings copies the stored
 * Credentials values into the builder widgets. The change handlers show or hide the parts that
 * depend on the chosen lookup method and credential mode. SaveInConnection validates through
 * CanSave, then writes the widget values back, blanking those that the chosen options make
 * irrelevant. The browse handler logs in to the server with the values currently typed and keeps
 * the picked entry's ID in secretId, which reaches the connection only when the form is saved.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;
using Client.Views.Controls;
using Core;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Registers this view as the editor for the SecretServerRest credential resolver type
    /// descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(SecretServerRestCredentialResolverConnectionTypeDescriptor))]
    public class SecretServerRestCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column index read from each combo's list store to get the enum value behind the selected
        /// row; the three combo-backed properties and the mode and lookup change handlers all read
        /// this column.
        /// </summary>
        private const int COMBOBOX_VALUE = 1;

        #region Builder
        [Builder.Object] private readonly Gtk.Box boxInvalidLicense;
        [Builder.Object] private readonly Gtk.Image imgError;
        [Builder.Object] private readonly Gtk.Label lblInvalidLicense;
        [Builder.Object] private readonly Gtk.Notebook notebook;
        [Builder.Object] private readonly Gtk.Entry txtUrl;
        [Builder.Object] private readonly Gtk.CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly Gtk.CheckButton chkUseWindowsAuthentication;
        [Builder.Object] private readonly Gtk.Entry txtUsername;
        [Builder.Object] private readonly Gtk.Entry txtDomain;
        [Builder.Object] private readonly Gtk.CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly Gtk.ComboBox cbTwoFactorMode;
        [Builder.Object] private readonly Gtk.ListStore storeTwoFactorMode;
        [Builder.Object] private readonly Gtk.Image imgTwoFactor;
        [Builder.Object] private readonly Gtk.SizeGroup sgMyAccountSettings;
        [Builder.Object] private readonly Gtk.SizeGroup sgPassword;
        /// <summary>
        /// Wrapper around the raw txtPassword entry and its visibility button, created in the
        /// constructor rather than bound by the builder, so it exists only after that step has run.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [Builder.Object] private readonly Gtk.ComboBox cbLookUp;
        [Builder.Object] private readonly Gtk.ListStore storeLookUp;
        [Builder.Object] private readonly Gtk.Stack stack;
        [Builder.Object] private readonly Gtk.Entry txtTemplate;
        [Builder.Object] private readonly Gtk.Entry txtName;
        [Builder.Object] private readonly Gtk.SizeGroup sgTemplate;
        [Builder.Object] private readonly Gtk.Entry txtSecretName;
        [Builder.Object] private readonly Gtk.CheckButton chkExactMatch;
        [Builder.Object] private readonly Gtk.ComboBox cbMode;
        [Builder.Object] private readonly Gtk.ListStore storeMode;
        [Builder.Object] private readonly Gtk.Grid gridMode;
        [Builder.Object] private readonly Gtk.Entry txtUsernameCredential;
        [Builder.Object] private readonly Gtk.Entry txtDomainCredential;
        /// <summary>
        /// Second wrapper, for the password used in PrivateKey credential mode; it is kept apart
        /// from txtPassword, which holds the login password for the server.
        /// </summary>
        private readonly PasswordEntry txtPasswordCredential;
        [Builder.Object] private readonly Gtk.CheckButton chkTrim;
        [Builder.Object] private readonly Gtk.Entry txtUsernameField;
        [Builder.Object] private readonly Gtk.Entry txtDomainField;
        [Builder.Object] private readonly Gtk.Entry txtPasswordField;
        #endregion

        /// <summary>
        /// We must store the ID in a separate string, when the user uses
        /// the browse mode, he can select a and we must retain this ID even if the user
        /// doesn't save it instantly.
        /// </summary>
        private string secretId;

        /// <summary>
        /// Two-factor mode chosen in cbTwoFactorMode, or None when no row is active.
        /// </summary>
        private SecretServerTwoFactorMode TwoFactorMode
        {
            get
            {
                if (!cbTwoFactorMode.GetActiveIter(out var iter))
                {
                    return SecretServerTwoFactorMode.None;
                }
                return (SecretServerTwoFactorMode)storeTwoFactorMode.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Lookup method from cbLookUp, falling back to Template when nothing is selected, in which
        /// case CanSave requires a browsed secretId.
        /// </summary>
        private SecretServerCredentialMethod CredentialMethod
        {
            get
            {
                if (!cbLookUp.GetActiveIter(out var iter))
                {
                    return SecretServerCredentialMethod.Template;
                }

                return (SecretServerCredentialMethod)storeLookUp.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Credential mode from cbMode, defaulting to UserNameAndPassword when no row is active;
        /// only PrivateKey makes SaveInConnection keep the private-key username, domain and
        /// password.
        /// </summary>
        private SecretServerCredentialMode CredentialMode
        {
            get
            {
                if (!cbMode.GetActiveIter(out var iter))
                {
                    return SecretServerCredentialMode.UserNameAndPassword;
                }

                return (SecretServerCredentialMode)storeMode.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        public SecretServerRestCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/SecretServerRestCredentialSettingsView.cs")
		{
            lblInvalidLicense.Text = RegistrationManager.GetNotLicensedWarningMessage(Daldevel.Licensing.Enums.Product.Platinum);
            imgError.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error);

            // Both password wrappers must be created before LoadSettings runs, because it assigns
            // their Password properties.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility")))
            {
                TouchConnection = Connection,
            };
            txtPasswordCredential = new PasswordEntry(Builder.GetRawOwnedObject("txtPasswordCredential"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordCredentialVisibility")))
            {
                TouchConnection = Connection,
            };

            // Values are loaded before the license check, so they are still shown when the
            // notebook is then made insensitive.
            LoadSettings();
            // When the license check fails, the warning box is shown and the whole notebook is
            // disabled, leaving the loaded values visible but not editable.
            boxInvalidLicense.Visible = !RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.Platinum);
            notebook.Sensitive = !boxInvalidLicense.Visible;
            // The my-account option is hidden when policy disables it; LoadSettings also forces it
            // off in that case, so a hidden checkbox is never active.
            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
        }

        /// <summary>
        /// Returns false without touching connectionToSave when CanSave rejects the form; otherwise
        /// it copies every field and returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSave())
            {
                return false;
            }

            connectionToSave.Credentials.SecretServerWebUrl = txtUrl.Text;
            // My-account settings or Windows authentication supply the login, so the username and
            // domain are stored empty; for example, with Windows authentication checked the typed
            // username is discarded.
            connectionToSave.Credentials.SecretServerUsername = ((chkUseMyAccountSettings.Active || chkUseWindowsAuthentication.Active) ? string.Empty : txtUsername.Text);
            connectionToSave.Credentials.SecretServerDomain = ((chkUseMyAccountSettings.Active || chkUseWindowsAuthentication.Active) ? string.Empty : txtDomain.Text);
            // The password is also blanked when it is to be asked each time, so a typed password
            // is never stored alongside that option.
            connectionToSave.Credentials.SecretServerPassword = ((chkUseMyAccountSettings.Active || chkAlwaysAskPassword.Active || chkUseWindowsAuthentication.Active) ? string.Empty : txtPassword.Password);
            connectionToSave.Credentials.SecretServerUseMyAccountSettings = chkUseMyAccountSettings.Active;
            connectionToSave.Credentials.SecretServerAlwaysAskPassword = chkAlwaysAskPassword.Active && !chkUseWindowsAuthentication.Active;
            // Windows authentication counts only when my-account settings is off. With both boxes
            // checked, the my-account path wins: the two-factor mode from the combo is kept and
            // SecretServerUseWindowsAuthentication is stored false.
            connectionToSave.Credentials.SecretServerTwoFactorMode = (chkUseWindowsAuthentication.Active && !chkUseMyAccountSettings.Active)
                                                                     ? SecretServerTwoFactorMode.None
                                                                     : TwoFactorMode;
            connectionToSave.Credentials.SecretServerUseWindowsAuthentication = chkUseWindowsAuthentication.Active && !chkUseMyAccountSettings.Active;

            // Fields of the methods not chosen are cleared. Template keeps the template, name and
            // secretId; Search keeps the filter and the exact-match flag; any other method, such
            // as Advance, stores all of them empty or false.
            var secretServerMethod = CredentialMethod;
            connectionToSave.Credentials.SecretServerCredentialMethod = secretServerMethod;
            connectionToSave.Credentials.SecretServerTemplate = secretServerMethod == SecretServerCredentialMethod.Template ? txtTemplate.Text : string.Empty;
            connectionToSave.Credentials.SecretServerName = secretServerMethod == SecretServerCredentialMethod.Template ? txtName.Text : string.Empty;
            connectionToSave.Credentials.SecretServerSecretId = secretServerMethod == SecretServerCredentialMethod.Template ? secretId : string.Empty;
            connectionToSave.Credentials.SecretServerFilter = secretServerMethod == SecretServerCredentialMethod.Search ? txtSecretName.Text : string.Empty;
            connectionToSave.Credentials.SecretServerSearchIsExactMatch = secretServerMethod == SecretServerCredentialMethod.Search && chkExactMatch.Active;

            // The private-key username, domain and password are kept only in PrivateKey mode,
            // while the trim flag and the three field names below are saved in every mode.
            var secretServerCredentialMode = CredentialMode;
            connectionToSave.Credentials.SecretServerCredentialMode = secretServerCredentialMode;
            connectionToSave.Credentials.SecretServerPrivateKeyModeUsername = secretServerCredentialMode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtUsernameCredential.Text;
            connectionToSave.Credentials.SecretServerPrivateKeyModeDomain = secretServerCredentialMode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtDomainCredential.Text;
            connectionToSave.Credentials.SecretServerPrivateKeyModePassword = secretServerCredentialMode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtPasswordCredential.Password;
            connectionToSave.Credentials.SecretServerTrimMachineDomainAfterFirstDot = chkTrim.Active;
            connectionToSave.Credentials.SecretServerUsernameField = txtUsernameField.Text;
            connectionToSave.Credentials.SecretServerDomainField = txtDomainField.Text;
            connectionToSave.Credentials.SecretServerPasswordField = txtPasswordField.Text;

            return true;
        }

        /// <summary>
        /// Copies the stored credentials into the widgets; secretId goes into a field instead of a
        /// widget, because only the browse dialog edits it.
        /// </summary>
        private void LoadSettings()
        {
            txtUrl.Text = Connection.Credentials.SecretServerWebUrl;
            txtUsername.Text = Connection.Credentials.SecretServerUsername;
            txtDomain.Text = Connection.Credentials.SecretServerDomain;
            txtPassword.Password = Connection.Credentials.SecretServerPassword;
            // The stored my-account choice is ignored while policy disables it, matching the
            // hidden checkbox.
            chkUseMyAccountSettings.Active = Connection.Credentials.SecretServerUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            chkUseWindowsAuthentication.Active = Connection.Credentials.SecretServerUseWindowsAuthentication;
            chkAlwaysAskPassword.Active = Connection.Credentials.SecretServerAlwaysAskPassword;
            // Each predicate compares an enum value with the stored one, letting PopulateLocalized
            // decide which row of the combo to select.
            cbTwoFactorMode.PopulateLocalized<SecretServerTwoFactorMode>(value => value == Connection.Credentials.SecretServerTwoFactorMode);
            cbLookUp.PopulateLocalized<SecretServerCredentialMethod>(value => value == Connection.Credentials.SecretServerCredentialMethod);
            txtTemplate.Text = Connection.Credentials.SecretServerTemplate;
            txtName.Text = Connection.Credentials.SecretServerName;
            secretId = Connection.Credentials.SecretServerSecretId;
            txtSecretName.Text = Connection.Credentials.SecretServerFilter;
            chkExactMatch.Active = Connection.Credentials.SecretServerSearchIsExactMatch;
            cbMode.PopulateLocalized<SecretServerCredentialMode>(value => value == Connection.Credentials.SecretServerCredentialMode);
            txtUsernameCredential.Text = Connection.Credentials.SecretServerPrivateKeyModeUsername;
            txtDomainCredential.Text = Connection.Credentials.SecretServerPrivateKeyModeDomain;
            txtPasswordCredential.Password = Connection.Credentials.SecretServerPrivateKeyModePassword;
            chkTrim.Active = Connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot;
            txtUsernameField.Text = Connection.Credentials.SecretServerUsernameField;
            txtDomainField.Text = Connection.Credentials.SecretServerDomainField;
            txtPasswordField.Text = Connection.Credentials.SecretServerPasswordField;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so at most one message is
        /// shown.
        /// </summary>
        private bool CanSave()
        {
            // Validation applies only when the connection being edited uses the SecretServerRest
            // credential type; any other type passes straight through.
            if (Connection.Credentials.CredentialType != CredentialResolverConnectionType.SecretServerRest)
            {
                return true;
            }

            // Without the license, the method returns false before any field is checked.
            if (!RegistrationManager.IsLicensed(Engine, Daldevel.Licensing.Enums.Product.Platinum, true))
            {
                return false;
            }

            if (string.IsNullOrEmpty(txtUrl.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            var secretServerMethod = CredentialMethod;

            // Template lookup needs a secretId, which is set only by loading or by browsing;
            // typing a template or a name by hand does not satisfy this check.
            if (secretServerMethod == SecretServerCredentialMethod.Template && string.IsNullOrEmpty(secretId))
            {
                UIService.ShowValidationMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);
                return false;
            }

            // Search needs a non-empty secret name, while the Advance method needs nothing beyond
            // the URL.
            if (secretServerMethod == SecretServerCredentialMethod.Search && string.IsNullOrEmpty(txtSecretName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                return false;
            }

            return true;
        }

        private void OnHelp(object sender, EventArgs args)
        {
            RegistrationManager.LaunchHelpForIntegrations();
        }

        /// <summary>
        /// Logs in with the credentials currently typed rather than the saved ones, lets the user
        /// pick an entry, then fills the template, the name and secretId.
        /// </summary>
        private void OnTemplateBrowse(object sender, EventArgs args)
        {
            var url = txtUrl.Text;
            var username = txtUsername.Text;
            var domain = txtDomain.Text;
            var password = txtPassword.Password;
            // Follows the same precedence as SaveInConnection: Windows authentication applies only
            // without my-account settings, and it then forces two-factor to None.
            bool usingWindowsAuthentication = chkUseWindowsAuthentication.Active && !chkUseMyAccountSettings.Active;
            SecretServerTwoFactorMode twoFactorMode = usingWindowsAuthentication ? SecretServerTwoFactorMode.None : TwoFactorMode;
            // Asking for the password is turned off whenever Windows authentication or my-account
            // settings is in use.
            bool alwaysAskPassword = !usingWindowsAuthentication
                && !chkUseMyAccountSettings.Active
                && chkAlwaysAskPassword.Active;

            // With my-account settings, the user's own stored login replaces the typed fields. If
            // its username or password is empty, the settings dialog opens first, and a false
            // result from it aborts the browse.
            if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerUsername)
                    || string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerPassword))
                {
                    if (!UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.SecretServerRest))
                    {
                        return;
                    }
                }

                // Read after the dialog, so values the user has just entered there are used.
                username = DataSourceManager.UserSettings.SecretServerUsername;
                domain = DataSourceManager.UserSettings.SecretServerDomain;
                password = DataSourceManager.UserSettings.SecretServerPassword;
            }

            var configuration = new SecretServerConfiguration(url, username, domain, password.ToSecureString(), twoFactorMode, alwaysAskPassword, usingWindowsAuthentication);
            var reader = SecretServerManager.InitializeReader(configuration);
            try
            {
                // A cancellation by the user ends quietly and any other failure shows its message;
                // in both cases no selection dialog opens and the fields stay unchanged.
                reader.Authenticate();
            }
            catch (UserCancelConnectionException)
            {
                return;
            }
            catch (Exception exception)
            {
                UIService.ShowErrorMessage(exception.Message, false);
                return;
            }

            // On a confirmed selection, the template, name and ID are replaced together; the
            // connection itself changes only when SaveInConnection runs.
            var selectDialog = UIService.ShowSelectSecretServerRestEntry(Engine, reader);
            if (selectDialog.Canceled)
            {
                return;
            }

            txtTemplate.Text = selectDialog.SecretTemplateName;
            txtName.Text = selectDialog.Name;
            secretId = selectDialog.ID.ToString();
        }

        /// <summary>
        /// Shows the private-key grid only in PrivateKey mode; with no active row, the grid's
        /// visibility is left as it is.
        /// </summary>
        private void OnModeChange(object sender, EventArgs args)
        {
            if (!cbMode.GetActiveIter(out var iter))
            {
                return;
            }

            gridMode.Visible = (SecretServerCredentialMode)storeMode.GetValue(iter, COMBOBOX_VALUE) == SecretServerCredentialMode.PrivateKey;
        }

        /// <summary>
        /// Advance hides the whole stack; Template shows the "template" page, and any other method
        /// shows the "name" page, with no transition animation.
        /// </summary>
        private void OnLookUpChange(object sender, EventArgs args)
        {
            if (!cbLookUp.GetActiveIter(out var iter))
            {
                return;
            }

            var secretServerMethod = (SecretServerCredentialMethod)storeLookUp.GetValue(iter, COMBOBOX_VALUE);
            if (secretServerMethod == SecretServerCredentialMethod.Advance)
            {
                stack.Visible = false;
            }
            else
            {
                stack.Visible = true;
                stack.SetVisibleChildFull(secretServerMethod == SecretServerCredentialMethod.Template ? "template" : "name", StackTransitionType.None);
            }
        }

        /// <summary>
        /// Puts a generated password into the login password field; an empty result leaves the
        /// field unchanged.
        /// </summary>
        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIService.ShowPasswordGenerator(Engine, true);
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            txtPassword.Password = password;
        }

        /// <summary>
        /// Enables the widget only when neither my-account settings nor Windows authentication is
        /// checked, because either of them supplies the login instead.
        /// </summary>
        private void PreventWhenUsingMyAccountSettingsBut2FAOrWindowsAuth(Widget widget)
        {
            widget.Sensitive = !chkUseMyAccountSettings.Active && !chkUseWindowsAuthentication.Active;
        }

        /// <summary>
        /// Applies the same rule and also disables the widget while the password is to be asked
        /// each time, since a stored password is then not saved.
        /// </summary>
        private void PreventWhenUsingMyAccountSettingsBut2FAOrWindowsAuthOrAlwaysAskPassword(Widget widget)
        {
            widget.Sensitive = !chkUseMyAccountSettings.Active && !chkUseWindowsAuthentication.Active && !chkAlwaysAskPassword.Active;
        }
    }
}
