using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using Window = Client.Windows.Window;
#pragma warning disable CS0618

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// The SSH shell connection settings General tab.
    /// </summary>
    /// <seealso cref="BaseSshShellConnectionSettingsView" />
    public class SshShellConnectionSettingsGeneralView : BaseSshShellConnectionSettingsView, IOptionChangeAware
    {
        #region Fields

        /// <summary>
        /// The default port
        /// </summary>
        private const int DEFAULT_PORT = 22;

        #endregion

        #region Properties

        private bool UseHostRepository
        {
            get;
            set;
        }

        #endregion

        #region Widgets

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton ckbAlwaysAskPassword;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkUseSmartCard;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtHost;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtUsername;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtOTPPromptString;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butPasswordGenerator;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butBrowseHost;

        [Gtk.Builder.Object]
        private readonly Gtk.SizeGroup grpCredentialConnectionID;

        [Gtk.Builder.Object]
        private readonly Gtk.Image imgWarningSmartCard;

        private readonly PortButton butPort;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtSmartCardPin;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SshShellConnectionSettingsGeneralView"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="engine">The engine.</param>
        public SshShellConnectionSettingsGeneralView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            // These widgets are wrapped by hand rather than bound through Gtk.Builder.Object, so
            // they must be built before LoadSettings, which writes to them.
            butPort = new PortButton(this.Builder.GetRawOwnedObject(nameof(butPort))) { DefaultPort = DEFAULT_PORT };
            txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject(nameof(txtPassword)), new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxPasswordButtons"), true, true, true)) { TouchConnection = connection };
            txtSmartCardPin = new PasswordEntry(this.Builder.GetRawOwnedObject(nameof(txtSmartCardPin)), new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxSmardCardPinButtons"), true, true, false)) { TouchConnection = connection };
            LoadSettings(connection);
        }

        /// <summary>
        /// Stores the widgets values into the Connection object.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <returns><see langword="true"/> if the connection is successfully saved; otherwise, <see langword="false"/>.</returns>
        public override bool SaveInConnection(Connection connection)
        {
            // required
            if (string.IsNullOrEmpty(this.txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // Fields disabled by the credential-source option are blanked so that stale values are
            // not stored.
            this.txtUsername.Text = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;
            this.txtPassword.Password = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;

            // When the host repository is on, txtHost is disabled and an empty host is saved.
            connection.Terminal.Host = this.txtHost.Sensitive ? this.txtHost.Text : string.Empty;
            connection.Terminal.HostPort = this.butPort.Port;
            connection.Terminal.Username = this.txtUsername.Text;
            connection.Terminal.AlwaysAskForPassword = this.ckbAlwaysAskPassword.Active;
            connection.Terminal.ExpectedOTPPrompt = this.txtOTPPromptString.Text;

            // Always-ask wins over a typed password; the password is cleared so that it is never
            // stored together with the prompt flag.
            if (connection.Terminal.AlwaysAskForPassword)
            {
                this.txtPassword.Password = string.Empty;
            }
            connection.Terminal.Password = txtPassword.Password;
            connection.Terminal.UseSmartcard = chkUseSmartCard.Active;
            // The PIN is kept only while the smart card is in use; unchecking the box discards it
            // on save.
            connection.Terminal.SmartcardPin = chkUseSmartCard.Active ? txtSmartCardPin.Password : string.Empty;

            return true;
        }

        #region Events handlers

        /// <summary>
        /// Loads the GUI information from the Connection object.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        private void LoadSettings(Connection connection)
        {
            this.txtHost.Text = connection.Terminal.Host;

            // A port of 0 means unset and is shown as 22.
            butPort.Port = connection.Terminal.HostPort == 0 ? DEFAULT_PORT : connection.Terminal.HostPort;

            this.txtUsername.Text = connection.Terminal.Username;
            this.txtPassword.Password = connection.Terminal.Password;
            this.ckbAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;
            this.txtOTPPromptString.Text = connection.Terminal.ExpectedOTPPrompt;
            this.imgWarningSmartCard.Pixbuf = (Gdk.Pixbuf)ImageResources.WarningSmall;
            this.chkUseSmartCard.Active = connection.Terminal.UseSmartcard;
            this.txtSmartCardPin.Password = connection.Terminal.SmartcardPin;

            // This is called directly because setting Active while loading does not run the
            // handler, and the PIN entry's sensitivity has to match the loaded checkbox.
            OnUseSmartCard(this, EventArgs.Empty);
        }

        /// <summary>
        /// Signals that an option has changed and it needs to take care of itself
        /// </summary>
        /// <param name="optionName">Name of the option.</param>
        /// <param name="option">The option.</param>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                // The credential widgets can be edited only when credentials are inherited; every
                // other source disables the whole size group.
                case nameof(Applicator.CredentialConnectionID):

                    // A payload of the wrong type is ignored and the widget state is left as it
                    // was.
                    if (option is CredentialSourceMode)
                    {
                        var mode = (CredentialSourceMode)option;

                        foreach (Gtk.Widget widget in this.grpCredentialConnectionID.Widgets)
                        {
                            widget.Sensitive = mode == CredentialSourceMode.Inherit;
                        }
                    }
                    break;

                case nameof(Applicator.UseHostRepository):

                    if (option is bool)
                    {
                        var enable = (bool)option;

                        // Stored so that SaveInConnection can skip the host-required check.
                        UseHostRepository = enable;
                        this.txtHost.Sensitive = !enable;
                        this.butBrowseHost.Sensitive = !enable;
                    }
                    break;
            }
        }

        #endregion

        #region Gui events

        /// <summary>
        /// Happens when the AlwaysAskPassword event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
        {
            this.txtPassword.Sensitivity = !this.ckbAlwaysAskPassword.Active;
        }

        /// <summary>
        /// Happens when the BrowseHost event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnBrowseHosts(object sender, EventArgs args)
        {
            var host = UIManager.SelectHost();

            if (string.IsNullOrEmpty(host) == false)
            {
                this.txtHost.Text = host;
            }
        }

        /// <summary>
        /// Happens when the host is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnHostChanged(object sender, EventArgs args)
        {
            // Other tabs subscribed through OptionChangeManager receive every host keystroke.
            OptionChangeManager.SignalChanges(this, nameof(Applicator.Host), this.txtHost.Text);
        }

        /// <summary>
        /// Happens when the PortGenerator event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPortGenerator(object sender, EventArgs args)
        {
            var port = UIManager.GeneratePort(this.butPort.Port);

            // -1 from GeneratePort means no port was chosen, so the current port is kept.
            this.butPort.Port = port == -1 ? this.butPort.Port : port;
            // The default port shows the translated button label instead of "22"; any other port
            // shows its number.
            this.butPort.Label = butPort.Port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : butPort.Port.ToString();
        }

        /// <summary>
        /// Happens when the UseSmartCard event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnUseSmartCard(object sender, EventArgs args)
        {
            txtSmartCardPin.Sensitive = chkUseSmartCard.Active;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();

            // An empty or cancelled generator result keeps the current password.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        #endregion
    }
}
