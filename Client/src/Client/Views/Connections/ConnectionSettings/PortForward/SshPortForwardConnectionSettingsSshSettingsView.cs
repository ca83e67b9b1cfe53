/*
 * Edits the SSH host, port, credentials, public key and smartcard settings of an SSH port-forward
 * connection. The constructor creates the port selector and the two password entries that the
 * builder does not bind, then LoadSettings fills every widget from connection.Terminal. The public
 * key and its comment live in fields that the set and clear handlers change and SaveInConnection
 * writes back. Saving refuses an empty host unless UseHostRepository is set, and stores empty or
 * default values for fields whose widgets are insensitive or whose smartcard option is off.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Forms;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using System;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public class SshPortForwardConnectionSettingsSshSettingsView : ConnectionSettings.SshShellConnectionSettings.BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// The standard SSH port; used as the selector's default and when the stored port is 0.
        /// </summary>
        private const int DEFAULT_PORT = 22;

        #region Widget binding
        [Builder.Object] private readonly Box boxPort;
        [Builder.Object] private readonly Button butBrowseHost;
        [Builder.Object] private readonly Button butSetPublickKey;
        [Builder.Object] private readonly Button butViewComment;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkUseSmartcard;
        [Builder.Object] private readonly ComboBox cbCertificateMethod;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtOTPPromptString;
        [Builder.Object] private readonly Entry txtPasswordPromptString;
        [Builder.Object] private readonly Label lblPasswordAgoValue;
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        [Builder.Object] private readonly PasswordStrength txtPasswordStrength;

        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtPIN;
        private readonly PortSelectorButton portSelectorButton;

        private string publicKey;
        private string publicKeyComment;
        #endregion Widget binding
        #region Constructor/destructor

        public SshPortForwardConnectionSettingsSshSettingsView(Connection connection, ConnectionEngine engine) : base(engine, connection)
        {
            // The selector has to exist before LoadSettings assigns its Port.
            portSelectorButton = new PortSelectorButton(DEFAULT_PORT);
            boxPort.Add(portSelectorButton);

            // Wraps raw builder objects for the entry and its button box; TouchConnection is set
            // to the edited connection.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons")))
            {
                TouchConnection = connection
            };
            // Ties the strength indicator to this entry so it follows the password being typed.
            txtPasswordStrength.PasswordEntry = txtPassword;

            txtPIN = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtPIN)), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPINButtons")))
            {
                TouchConnection = connection
            };

            LoadSettings(connection);
        }
        #endregion

        #region Properties

        private bool UseHostRepository { get; set; }

        #endregion Properties
        
        public override bool SaveInConnection(Connection connection)
        {
            #region General settings

            // Returning false makes the caller stop the whole save before anything is written to
            // the connection.
            if (string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            connection.Terminal.Host = txtHost.Text;
            connection.Terminal.HostPort = portSelectorButton.Port;
            connection.Terminal.PublicKeyValue = publicKey;
            connection.Terminal.PublicKeyComment = publicKeyComment;
            // An insensitive user name field is saved as empty rather than keeping its text;
            // active text is trimmed.
            connection.Terminal.Username = txtUsername.Sensitive ? txtUsername.Text.Trim() : string.Empty;
            // SetControlStates makes this entry insensitive while always-ask is checked, so
            // checking it removes the stored password on save.
            connection.Terminal.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
            connection.Terminal.AlwaysAskForPassword = chkAlwaysAskPassword.Active && chkAlwaysAskPassword.Sensitive;
            connection.Terminal.ExpectedPasswordPrompt = txtPasswordPromptString.Text;
            connection.Terminal.ExpectedOTPPrompt = txtOTPPromptString.Text;
            connection.Terminal.UseSmartcard = chkUseSmartcard.Active;
            // With the smartcard off, the method falls back to the enum default and the PIN to
            // empty, wiping earlier smartcard values.
            connection.Terminal.SmartcardCertificateMethod = chkUseSmartcard.Active ? cbCertificateMethod.GetSelectedValue<SmartCardCertificateMethod>() : default(SmartCardCertificateMethod);
            connection.Terminal.SmartcardPin = chkUseSmartcard.Active ? txtPIN.Password : string.Empty;
            

            #endregion

            return true;
        }
        #region Events

        private void LoadSettings(Connection connection)
        {
            txtHost.Text = connection.Terminal.Host;
            // A stored port of 0 counts as unset: 0 shows as 22, while 2222 is shown unchanged.
            portSelectorButton.Port = connection.Terminal.HostPort == 0 ? DEFAULT_PORT : connection.Terminal.HostPort;
            publicKey = connection.Terminal.PublicKeyValue;
            publicKeyComment = connection.Terminal.PublicKeyComment;

            //Authentication
            txtUsername.Text = connection.Terminal.Username;
            txtPassword.Password = connection.Terminal.Password;
            lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
            // The password-age label only shows when a password was loaded.
            lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);
            txtPasswordPromptString.Text = connection.Terminal.ExpectedPasswordPrompt;
            txtOTPPromptString.Text = connection.Terminal.ExpectedOTPPrompt;
            chkUseSmartcard.Active = connection.Terminal.UseSmartcard;
            // Fills the combo with the localized enum values and selects the one equal to the
            // stored method.
            cbCertificateMethod.PopulateLocalized<SmartCardCertificateMethod>(value => value == connection.Terminal.SmartcardCertificateMethod);
            txtPIN.Password = connection.Terminal.SmartcardPin;
            chkAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;

        }
        private void OnBrowseHosts(object sender, EventArgs args)
        {
            string result = UIManager.SelectHost();
            if (!string.IsNullOrEmpty(result))
            {
                txtHost.Text = result;
            }
        }

        private void OnClearPublicKey(object sender, EventArgs args)
        {
            publicKey = string.Empty;
            publicKeyComment = string.Empty;
            SetControlStates(sender, args);
        }

        private void OnSetPublicKey(object sender, EventArgs args)
        {
            string fileName = string.Empty;

            // fileName is read right after this call, so only a selection the callback delivered
            // by then is used; with none the handler returns and the key is unchanged.
            UIManager.ShowOpenPanel(FilterConsts.NO_EXTENSION_FILTER, false, strings => fileName = strings[0]);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                // Parses the file into key and comment; if it throws, both fields keep their old
                // values and the error is logged and reported with a generic message.
                DaldevelProtocolsHelper.StringFromPublicKeyFile(fileName, out string key, out string comment);
                publicKey = key; publicKeyComment = comment;
                SetControlStates(sender, args);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
            }
        }

        private void OnViewComment(object sender, EventArgs args)
        {
            // An empty comment shows nothing instead of an empty message.
            if (!string.IsNullOrEmpty(publicKeyComment))
            {
                UIManager.ShowMessage(publicKeyComment);
            }
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            // The chained assignment gives the password entry and its visibility and generator
            // buttons one value: disabled while always-ask is checked.
            txtPassword.Sensitive = txtPassword.PasswordButtonBox.ButVisibility.Sensitive = txtPassword.PasswordButtonBox.ButPasswordGenerator.Sensitive = !this.chkAlwaysAskPassword.Active;

            // The PIN entry, its buttons and the certificate-method combo are enabled only while
            // the smartcard option is checked.
            txtPIN.Sensitive = txtPIN.PasswordButtonBox.ButVisibility.Sensitive = txtPIN.PasswordButtonBox.ButPasswordGenerator.Sensitive = cbCertificateMethod.Sensitive = this.chkUseSmartcard.Active;
        }
        #endregion
    }
}
