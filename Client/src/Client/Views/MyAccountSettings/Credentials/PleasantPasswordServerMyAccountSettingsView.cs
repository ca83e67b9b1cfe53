/*
 * Edits the server URL, port, user name and password used to reach a password server, either for
 * the current user alone or for a given credentials connection. When CredentialsConnection is set,
 * its HostSource decides whether URL and port come from user settings or from the connection.
 * HostCredentialSource decides the same for user name and password. These two tests drive which
 * widgets are editable, what LoadSettings shows and what SaveSettings writes back. OnBrowse builds
 * a throwaway Connection from the current field values to get the server address and open it in a
 * browser.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Views.Controls;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class PleasantPasswordServerMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Controls

        [Object] private readonly Entry txtServiceUrl;

        [Object] private readonly SpinButton spinPort;

        [Object] private readonly Entry txtUsername;

        /// <summary>
        /// Not filled by Autoconnect; the constructor wraps the builder's raw widget in a
        /// PasswordEntry so the reveal behavior can follow policy.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Object] private readonly SizeGroup sgHost;

        [Object] private readonly SizeGroup sgAccount;

        #endregion

        #region Constructors

        public PleasantPasswordServerMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private PleasantPasswordServerMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(PleasantPasswordServerMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The reveal button is hidden when policy forbids revealing passwords, and in that
            // case it is not handed to the entry at all.
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings,
            };

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"),
                visibilityButton.Visible ? visibilityButton : null);

            // Runs last because it sets txtPassword.Sensitive, and txtPassword would still be null
            // before the wrapper above is built.
            this.SetControlStates();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Clearing is offered only for the standalone user settings, not when editing a specific
        /// connection's credentials.
        /// </summary>
        public override bool SupportClear => this.CredentialsConnection == null;

        /// <summary>
        /// Without a connection, confirm is allowed when user name and password are both set or
        /// both empty, or when a URL is present. With a connection, all three must be set. Example:
        /// no connection, user name "bob", empty password and empty URL gives false.
        /// </summary>
        public override bool SupportConfirm => ((this.CredentialsConnection == null) && (
                                                   (!string.IsNullOrEmpty(this.txtUsername.Text) &&
                                                    !string.IsNullOrEmpty(this.txtPassword.Password)) ||
                                                   (string.IsNullOrEmpty(this.txtUsername.Text) &&
                                                    string.IsNullOrEmpty(this.txtPassword.Password)) ||
                                                   (!string.IsNullOrEmpty(this.txtServiceUrl.Text)))) || (
                                                   (this.CredentialsConnection != null) && !string.IsNullOrEmpty(this.txtUsername.Text) &&
                                                   !string.IsNullOrEmpty(this.txtPassword.Password) && !string.IsNullOrEmpty(this.txtServiceUrl.Text));

        /// <summary>
        /// Saving to the database is allowed when there is no connection, or when either the host
        /// values or the account values come from the current user.
        /// </summary>
        public override bool SupportSaveInDatabase => ((this.CredentialsConnection == null) || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.CurrentUser || this.CredentialsConnection.HostSource == CredentialHostResolvingSource.CurrentUser);

        #endregion

        #region Methods

        public override bool CanSaveFromControls()
        {
            // Leaving both user name and password empty is accepted. Filling only one shows an
            // error for the missing one, with the user name checked first.
            if (string.IsNullOrEmpty(this.txtUsername.Text) && string.IsNullOrEmpty(this.txtPassword.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            this.txtServiceUrl.Text = string.Empty;
            // Resets to the same default port that ClearSettings writes.
            this.spinPort.Value = 10001;
            this.txtUsername.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // Host fields are editable only when they come from the current user; the account
            // fields follow HostCredentialSource the same way.
            this.txtServiceUrl.Sensitive = this.CredentialsConnection == null || this.CredentialsConnection.HostSource == CredentialHostResolvingSource.CurrentUser;
            this.spinPort.Sensitive = this.CredentialsConnection == null || this.CredentialsConnection.HostSource == CredentialHostResolvingSource.CurrentUser;
            this.txtUsername.Sensitive = this.CredentialsConnection == null || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.CurrentUser;
            this.txtPassword.Sensitive = this.CredentialsConnection == null || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.CurrentUser;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PleasantPasswordServerWebUrl = string.Empty;
            userSettings.PleasantPasswordServerPort = 10001;
            userSettings.PleasantPasswordServerUserName = string.Empty;
            userSettings.PleasantPasswordServerPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            if ((this.CredentialsConnection == null) || this.CredentialsConnection.HostSource == CredentialHostResolvingSource.CurrentUser)
            {
                this.txtServiceUrl.Text = userSettings.PleasantPasswordServerWebUrl;
                // SpinButton works in double while the settings store a decimal, hence the casts
                // here and in SaveSettings.
                this.spinPort.Value = (double)userSettings.PleasantPasswordServerPort;
            }
            else
            {
                // Shows the connection's own host values, which SetControlStates leaves
                // insensitive in this case.
                this.txtServiceUrl.Text = this.CredentialsConnection.PleasantPasswordServerWebUrl;
                this.spinPort.Value = (double)this.CredentialsConnection.PleasantPasswordServerPort;
            }

            if ((this.CredentialsConnection == null) || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.CurrentUser)
            {
                this.txtUsername.Text = userSettings.PleasantPasswordServerUserName;
                this.txtPassword.Password = userSettings.PleasantPasswordServerPassword;
            }
            else
            {
                this.txtUsername.Text = this.CredentialsConnection.PleasantPasswordServerUserName;
                this.txtPassword.Password = this.CredentialsConnection.PleasantPasswordServerPassword;
            }
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Only the groups that come from the current user are written back, so values shown
            // from the connection never reach the user settings.
            if ((this.CredentialsConnection == null) || this.CredentialsConnection.HostSource == CredentialHostResolvingSource.CurrentUser)
            {
                userSettings.PleasantPasswordServerWebUrl = this.txtServiceUrl.Text;
                userSettings.PleasantPasswordServerPort = (decimal)this.spinPort.Value;
            }

            if ((this.CredentialsConnection == null) || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.CurrentUser)
            {
                userSettings.PleasantPasswordServerUserName = this.txtUsername.Text;
                userSettings.PleasantPasswordServerPassword = this.txtPassword.Password;
            }
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation = saveLocation;
        }
        #endregion

        #region Events Handlers

        private void OnBrowse(object sender, EventArgs args)
        {
            // The URL is required before anything is built; an empty field shows an error and
            // stops here.
            if (string.IsNullOrEmpty(this.txtServiceUrl.Text))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return;
            }

            Connection connection = new Connection();
            // The temporary connection is filled from the typed values so the reader can derive
            // the server address from them.
            connection.Credentials.CredentialType = CredentialResolverConnectionType.PleasantPasswordServer;
            connection.Credentials.PleasantPasswordServerWebUrl = this.txtServiceUrl.Text;
            connection.Credentials.PleasantPasswordServerPort = (decimal)this.spinPort.Value;
            connection.Credentials.PleasantPasswordServerUserName = this.txtUsername.Text;
            connection.Credentials.PleasantPasswordServerPassword = this.txtPassword.Password;

            PleasantPasswordServerReader pleasantPasswordServerReader = new PleasantPasswordServerReader(Engine, connection);

            // Nothing is opened when the reader yields no address or an empty one.
            if (pleasantPasswordServerReader.Uri == null || string.IsNullOrEmpty(pleasantPasswordServerReader.Uri.ToString()))
            {
                return;
            }

            Kernel.WebBrowserService.OpenBrowser(pleasantPasswordServerReader.Uri.ToString());
        }
        #endregion
    }
}
