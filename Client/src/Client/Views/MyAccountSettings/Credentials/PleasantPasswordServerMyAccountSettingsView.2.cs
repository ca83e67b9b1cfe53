/*
 * Edits the server URL, port, username and password for a provider integration, either as
 * account-wide settings or for a CredentialsConnection. Without a connection, every field is
 * loaded from and saved to DataSourceUserSettings. With a connection, HostSource decides whether
 * the URL and port come from the settings or from the connection, and HostCredentialSource decides
 * the same for the username and password. Fields supplied by the connection are shown disabled and
 * are never saved. OnBrowse builds a temporary Connection from the current fields to find the
 * server address and open it in a browser.
 */
using System;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class PleasantPasswordServerMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object] private readonly Entry txtServiceUrl;
        [Builder.Object] private readonly SpinButton spinPort;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly SizeGroup sgHost;
        [Builder.Object] private readonly SizeGroup sgAccount;
        private readonly PasswordEntry txtPassword;
        
        public PleasantPasswordServerMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) {}
        private PleasantPasswordServerMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("PleasantPasswordServerMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // When the policy disables revealing, the button is hidden and null is passed to the
            // entry, so the password field gets no reveal control.
            var butClear = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            this.txtPassword = new PasswordEntry(
                builder.GetRawOwnedObject("txtPassword"),
                butClear.Visible ? butClear : null
            );
            
            SetControlStates();
        }
        
        /// <summary>
        /// Clearing is offered only when no connection is bound.
        /// </summary>
        public override bool SupportClear => CredentialsConnection == null;

        public override bool SupportConfirm
        {
            get
            {
                if (CredentialsConnection != null)
                {
                    return
                        !string.IsNullOrEmpty(this.txtUsername.Text) &&
                        !string.IsNullOrEmpty(this.txtPassword.Password) &&
                        !string.IsNullOrEmpty(this.txtServiceUrl.Text);
                }

                return
                    (!string.IsNullOrEmpty(this.txtUsername.Text) && !string.IsNullOrEmpty(this.txtPassword.Password)) ||
                    (string.IsNullOrEmpty(this.txtUsername.Text) && string.IsNullOrEmpty(this.txtPassword.Password)) ||
                    !string.IsNullOrEmpty(this.txtServiceUrl.Text);
            }
        }
        
        /// <summary>
        /// Saving to the database is allowed without a connection, or when either the host part or
        /// the credential part resolves from MyAccount.
        /// </summary>
        public override bool SupportSaveInDatabase => CredentialsConnection == null || 
                                                      CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount ||
                                                      CredentialsConnection.HostSource == CredentialHostResolvingSource.MyAccount;
        
        /// <summary>
        /// An empty username and password together are valid; otherwise both are required. The URL
        /// and port are not checked here.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            this.txtServiceUrl.Text = string.Empty;
            // The same port value that ClearSettings stores, so both resets agree.
            this.spinPort.Value = 10001;
            this.txtUsername.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
        }

        /// <summary>
        /// Each field is enabled only when MyAccount supplies it. HostSource governs the URL and
        /// port, and HostCredentialSource governs the username and password.
        /// </summary>
        public override void SetControlStates()
        {
            base.SetControlStates();
            
            this.txtServiceUrl.Sensitive = CredentialsConnection == null || CredentialsConnection.HostSource == CredentialHostResolvingSource.MyAccount;
            this.spinPort.Sensitive = CredentialsConnection == null || CredentialsConnection.HostSource == CredentialHostResolvingSource.MyAccount;
            this.txtUsername.Sensitive = CredentialsConnection == null || CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount;
            this.txtPassword.Sensitive = CredentialsConnection == null || CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount;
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
            // The two pairs are resolved independently. Example: with HostSource MyAccount and
            // another HostCredentialSource, the URL and port come from the settings, while the
            // username and password come from the connection.
            if (CredentialsConnection == null || CredentialsConnection.HostSource == CredentialHostResolvingSource.MyAccount)
            {
                this.txtServiceUrl.Text = userSettings.PleasantPasswordServerWebUrl;
                // The stored port is a decimal and SpinButton works in double, hence the cast here
                // and the reverse cast in SaveSettings.
                this.spinPort.Value = (double)userSettings.PleasantPasswordServerPort;
            }
            else
            {
                this.txtServiceUrl.Text = CredentialsConnection.PleasantPasswordServerWebUrl;
                this.spinPort.Value = (double)CredentialsConnection.PleasantPasswordServerPort;
            }

            if (this.CredentialsConnection == null || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount)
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
            // There is no else branch, so a pair supplied by the connection keeps its earlier
            // stored values instead of taking the displayed ones.
            if (CredentialsConnection == null || CredentialsConnection.HostSource == CredentialHostResolvingSource.MyAccount)
            {
                userSettings.PleasantPasswordServerWebUrl = this.txtServiceUrl.Text;
                userSettings.PleasantPasswordServerPort = (decimal)this.spinPort.Value;
            }

            if (this.CredentialsConnection == null || this.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount)
            {
                userSettings.PleasantPasswordServerUserName = this.txtUsername.Text;
                userSettings.PleasantPasswordServerPassword = this.txtPassword.Password;
            }
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.PleasantPasswordServerSaveLocation = saveLocation;
        }

        #region Events

        private void OnBrowse(object sender, EventArgs args)
        {
            // A URL is required before anything is built. The port and credentials are passed as
            // they stand, even when empty.
            if (string.IsNullOrEmpty(txtServiceUrl.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                return;
            }

            // A temporary Connection of the matching credential type carries the current, unsaved
            // field values into the reader.
            var connection = new Connection
            {
                Credentials =
                {
                    CredentialType = CredentialResolverConnectionType.PleasantPasswordServer,
                    PleasantPasswordServerWebUrl = txtServiceUrl.Text,
                    PleasantPasswordServerPort = (decimal)spinPort.Value,
                    PleasantPasswordServerUserName = txtUsername.Text,
                    PleasantPasswordServerPassword = txtPassword.Password,
                }
            };

            var reader = new PleasantPasswordServerReader(connection);
            // When the reader resolves no address, or an empty one, the method returns without
            // opening anything or showing a message.
            if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString())) return;
            WebBrowserService.OpenBrowser(reader.Uri.ToString());
        }
        
        #endregion
    }
}
