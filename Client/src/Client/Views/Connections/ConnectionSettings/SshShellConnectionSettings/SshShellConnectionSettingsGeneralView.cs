/*
 * Binds the general SSH shell settings page to a Connection's Terminal settings. The constructor
 * wraps raw builder objects in PortButton and PasswordEntry helpers. LoadSettings then copies the
 * host, port, credentials, OTP prompt and smart card values into the widgets. The password toggle
 * handlers stop the always-ask and send-empty boxes from being checked together and disable the
 * password entry while either one is checked. OptionChanged takes notices from elsewhere and greys
 * out credential or host controls; the UseHostRepository flag it records relaxes the host check in
 * SaveInConnection. SaveInConnection validates the host, then writes the values back and blanks
 * any field whose control is disabled.
 */
using System;

using Client.Interfaces;
using Client.Native;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Builder = Gtk.Builder;
using Client.Helpers;


namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsGeneralView : BaseSshShellConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Used as the port when the stored port is 0. It is also the port at which the port button
        /// shows its localized name instead of a number.
        /// </summary>
        private const int DEFAULT_PORT = 22;

        #region Fields

        [Builder.Object] private readonly CheckButton ckbAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkSendEmptyPassword;
        [Builder.Object] private readonly CheckButton chkUseSmartCard;

        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtOTPPromptString;

        [Builder.Object] private readonly Button butPasswordGenerator;
        [Builder.Object] private readonly Button butBrowseHost;

        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        [Builder.Object] private readonly Image imgWarningSmartCard;
        /// <summary>
        /// This field is not builder-bound. The constructor wraps the raw builder object in a
        /// PortButton, as it does for the two PasswordEntry fields below.
        /// </summary>
        private readonly PortButton butPort;

        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtSmartCardPin;

        #endregion
        #region Constructor

        public SshShellConnectionSettingsGeneralView(Connection connection, ConnectionEngine engine) : base(engine, connection, BuilderHelper.GetSourceFile())
        {
            // These wrappers must exist before LoadSettings runs, because it writes into butPort,
            // txtPassword and txtSmartCardPin.
            this.butPort = new PortButton(Builder.GetRawOwnedObject("butPort")) { DefaultPort = DEFAULT_PORT };

            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons"), true, true, true)) { TouchConnection = connection };
            // The PIN button box passes false as its third flag, where the password box passes
            // true. Both entries are tied to the connection through TouchConnection.
            txtSmartCardPin = new PasswordEntry(Builder.GetRawOwnedObject("txtSmartCardPin"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxSmardCardPinButtons"), true, true, false)) { TouchConnection = connection };

            LoadSettings(connection);
        }

        /// <summary>
        /// Set only through OptionChanged. While true, SaveInConnection accepts an empty host.
        /// </summary>
        private bool UseHostRepository { get; set; }

        #endregion
        #region IOptionChangeAware Implementation

        /// <summary>
        /// Names other than the two handled here fall through the switch and are ignored. So do
        /// values of an unexpected type.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID" when option is CredentialSourceMode mode:
                {
                    // Widgets in the size group stay editable only when the credential source is
                    // NoCredential. Any other mode disables all of them.
                    foreach (var widget in grpCredentialConnectionID.Widgets)
                    {
                        widget.Sensitive = mode == CredentialSourceMode.NoCredential;
                    }

                    break;
                }
                case "UseHostRepository" when option is bool useHostRepository:
                {
                    UseHostRepository = useHostRepository;
                    // Disabling the host entry also makes SaveInConnection store an empty host,
                    // because it reads txtHost.Sensitive.
                    txtHost.Sensitive = !useHostRepository;
                    butBrowseHost.Sensitive = !useHostRepository;
                    break;
                }
            }
        }

        #endregion
        #region Override Methods

        /// <summary>
        /// Returns false without touching the connection when the host is empty and no host
        /// repository is used. Otherwise it writes every field and returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            if (string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // Disabled credential controls are cleared in the widget itself before their values
            // are copied, so the form matches what gets saved.
            txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;

            connection.Terminal.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
            connection.Terminal.HostPort = this.butPort.Port;

            connection.Terminal.Username = txtUsername.Text;
            //4 possible states are: 1.need to ask for the password or always send it, 2.AlwaysAskForPassword, 3.SendEmptyPassword, 4.need to ask for the password and always send empty
            connection.Terminal.AlwaysAskForPassword = ckbAlwaysAskPassword.Active && !chkSendEmptyPassword.Active;
            connection.Terminal.SendEmptyPassword = chkSendEmptyPassword.Active && !ckbAlwaysAskPassword.Active;
            connection.Terminal.ExpectedOTPPrompt = txtOTPPromptString.Text;


            // No password is stored when the user will be asked for one or when an empty one is
            // sent.
            if (connection.Terminal.AlwaysAskForPassword || connection.Terminal.SendEmptyPassword)
            {
                txtPassword.Password = string.Empty;
            }

            connection.Terminal.Password = txtPassword.Password;

            connection.Terminal.UseSmartcard = chkUseSmartCard.Active;
            // The PIN is stored only while smart card use is on.
            connection.Terminal.SmartcardPin = chkUseSmartCard.Active ? txtSmartCardPin.Password : string.Empty;

            return true;
        }

        #endregion
        #region LoadSettings
        
        private void LoadSettings(Connection connection)
        {
            txtHost.Text = connection.Terminal.Host;
            // Example: a stored port of 0 shows as 22, and a stored port of 2222 shows as 2222.
            this.butPort.Port = connection.Terminal.HostPort == 0 ? DEFAULT_PORT : connection.Terminal.HostPort;

            txtUsername.Text = connection.Terminal.Username;
            txtPassword.Password = connection.Terminal.Password;

            ckbAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;
            chkSendEmptyPassword.Active = connection.Terminal.SendEmptyPassword;

            txtOTPPromptString.Text = connection.Terminal.ExpectedOTPPrompt;

            imgWarningSmartCard.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Warning, ImagePaletteType.GrayGreen);

            chkUseSmartCard.Active = connection.Terminal.UseSmartcard;
            txtSmartCardPin.Password = connection.Terminal.SmartcardPin;

            // Run once by hand so that the PIN entry's enabled state matches the loaded smart card
            // check box.
            OnUseSmartCard(this, EventArgs.Empty);
        }

        #endregion
        #region Events

        /// <summary>
        /// Both password check boxes share this handler. Each box is disabled while the other is
        /// checked, and the password entry is enabled only when neither is checked.
        /// </summary>
        private void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
        {
            ckbAlwaysAskPassword.Sensitive = !chkSendEmptyPassword.Active;
            chkSendEmptyPassword.Sensitive = !ckbAlwaysAskPassword.Active;
            txtPassword.Sensitive = !ckbAlwaysAskPassword.Active && !chkSendEmptyPassword.Active;
        }

        private void OnSendEmptyPasswordToggle(object sender, EventArgs args)
        {
            OnAlwaysAskPasswordToggle(sender, args);
        }

        private void OnBrowseHosts(object sender, EventArgs args)
        {
            string hostName = UIManager.SelectHost();

            // A null or empty selection leaves the host text unchanged.
            if (!string.IsNullOrEmpty(hostName))
            {
                txtHost.Text = hostName;
            }
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            // Publishes each host edit through OptionChangeManager under the option name Host.
            OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
        }

        private void OnPortGenerator(object sender, EventArgs args)
        {
            // The current port is passed in a collection argument. A result of -1 keeps the
            // current port.
            int newPort = UIManager.GeneratePort(Engine, [butPort.Port]);
            butPort.Port = newPort == -1 ? butPort.Port : newPort;
            // Example: port 22 shows the translation looked up by butPort.Name, while port 2222
            // shows the text 2222.
            butPort.Label = butPort.Port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : butPort.Port.ToString();
        }

        private void OnUseSmartCard(object sender, System.EventArgs args)
        {
            txtSmartCardPin.Sensitive = chkUseSmartCard.Active;
        }

        #endregion
        #region ShowPasswordGenerator

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // The generator receives the complexity rule looked up from the connection's
            // PasswordComplexityId. An empty result keeps the existing password.
            var newPassword = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            txtPassword.Password = !string.IsNullOrEmpty(newPassword) ? newPassword : txtPassword.Password;
        }

        #endregion
    }
}
