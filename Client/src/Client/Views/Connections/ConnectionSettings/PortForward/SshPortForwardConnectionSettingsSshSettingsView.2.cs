/*
 * Edits the SSH settings of a port-forward connection: host and port, a public key, username and
 * password, expected prompts, and smartcard use. The constructor adds a port selector and wraps
 * builder widgets in password entries before LoadSettings fills everything from the connection.
 * SaveInConnection checks the host, then writes the values back, storing empty strings for widgets
 * that are insensitive. The public key blob and its comment live in fields that the set and clear
 * handlers change. SetControlStates ties the password controls to the always-ask check, and the
 * PIN and certificate method to the smartcard check.
 */
#region Using Directives

using System;

using Client.Utils;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Controls;

using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
#endregion

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public class SshPortForwardConnectionSettingsSshSettingsView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// When true, SaveInConnection accepts an empty host.
        /// </summary>
        private bool UseHostRepository { get; set; }

        /// <summary>
        /// 22 is the standard SSH port. It is used as the selector's initial port and whenever the
        /// stored port is 0.
        /// </summary>
        private const int DEFAULT_PORT = 22;

		#region Private Fields

		/// <summary>
		/// These wrappers are created in the constructor rather than bound by the builder.
		/// </summary>
		private readonly PasswordEntry txtPassword;
		private readonly PasswordEntry txtPIN;

#pragma warning disable 649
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
#pragma warning restore 649
		#endregion

		#region Local Values

        private readonly PortSelectorButton portSelectorButton;

        private readonly PasswordStrengthEntry txtPasswordStrength;

        /// <summary>
        /// These are loaded from the connection or parsed from a public key file, and are saved
        /// back exactly as held.
        /// </summary>
        private string publicKey;
        private string publicKeyComment;

        #endregion

        #region Constructors

        public SshPortForwardConnectionSettingsSshSettingsView(Connection connection, ConnectionEngine engine)
            : base(connection, engine, BuilderHelper.GetSourceFile())
        {
            this.portSelectorButton = new PortSelectorButton(DEFAULT_PORT);
            // The port selector is not in the UI definition, so it is placed into the builder's
            // boxPort container.
            this.boxPort.Add(portSelectorButton);

			// The raw objects are looked up by name, so "txtPassword", "boxPasswordButtons",
			// "txtPIN" and "boxPINButtons" must exist in the UI definition.
			txtPassword = new PasswordEntry(
				Builder.GetRawOwnedObject("txtPassword"),
				new PasswordbuttonBox(
					Builder.GetRawOwnedObject("boxPasswordButtons"),
					true, true, false)) {TouchConnection = connection};

			// The strength indicator is attached to the password entry created just above.
			txtPasswordStrength =  new PasswordStrengthEntry(
				Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

			txtPIN = new PasswordEntry(
				Builder.GetRawOwnedObject("txtPIN"),
				new PasswordbuttonBox(
					Builder.GetRawOwnedObject("boxPINButtons"),
					true, true, false)) {TouchConnection = connection};

			// This runs last, because LoadSettings sets the Password of the wrappers built above.
			LoadSettings(connection);
        }
        #endregion

        #region Public Methods

        public override bool SaveInConnection(Connection connection)
        {
            // The check happens before anything is written, so a rejected save leaves the
            // connection untouched.
            if (string.IsNullOrEmpty(this.txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            connection.Terminal.Host = this.txtHost.Text;
            connection.Terminal.HostPort = this.portSelectorButton.Port;
            connection.Terminal.PublicKeyValue = this.publicKey;
            connection.Terminal.PublicKeyComment = this.publicKeyComment;
            // An insensitive field saves as empty. An enabled username is trimmed, for example "
            // root " becomes "root".
            connection.Terminal.Username = this.txtUsername.Sensitive
                ? this.txtUsername.Text.Trim()
                : string.Empty;
            connection.Terminal.Password = this.txtPassword.Sensitive
                ? this.txtPassword.Password
                : string.Empty;
            // Always-ask is stored only when the check is both ticked and enabled.
            connection.Terminal.AlwaysAskForPassword =
                this.chkAlwaysAskPassword.Active && this.chkAlwaysAskPassword.Sensitive;
            connection.Terminal.ExpectedPasswordPrompt = this.txtPasswordPromptString.Text;
            connection.Terminal.ExpectedOTPPrompt = this.txtOTPPromptString.Text;
            connection.Terminal.UseSmartcard = this.chkUseSmartcard.Active;
            // Without a smartcard, the method resets to FromSubject and the PIN is cleared,
            // whatever the widgets hold.
            connection.Terminal.SmartcardCertificateMethod = this.chkUseSmartcard.Active
                ? this.cbCertificateMethod.GetSelectedValue<SmartCardCertificateMethod>()
                : SmartCardCertificateMethod.FromSubject;
            connection.Terminal.SmartcardPin = this.chkUseSmartcard.Active ? this.txtPIN.Password : string.Empty;

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings(Connection connection)
        {
            this.txtHost.Text = connection.Terminal.Host;
            // A stored port of 0 counts as unset and shows 22.
            this.portSelectorButton.Port = connection.Terminal.HostPort == 0 ? DEFAULT_PORT : connection.Terminal.HostPort;
            this.publicKey = connection.Terminal.PublicKeyValue;
            this.publicKeyComment = connection.Terminal.PublicKeyComment;

            this.txtUsername.Text = connection.Terminal.Username;
            this.txtPassword.Password = connection.Terminal.Password;
            // The label text comes from the view's Connection property, not from the parameter,
            // and is shown only when a password is loaded.
            this.lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
            this.lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(this.txtPassword.Password);
            this.txtPasswordPromptString.Text = connection.Terminal.ExpectedPasswordPrompt;
            this.txtOTPPromptString.Text = connection.Terminal.ExpectedOTPPrompt;
            this.chkUseSmartcard.Active = connection.Terminal.UseSmartcard;
            // The combo is filled with the localized enum values, and the one equal to the stored
            // method is selected.
            this.cbCertificateMethod.PopulateLocalized<SmartCardCertificateMethod>(value => value == connection.Terminal.SmartcardCertificateMethod);
            this.txtPIN.Password = connection.Terminal.SmartcardPin;
            this.chkAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;
        }
        #endregion

        #region Events

        private void OnBrowseHosts(object sender, EventArgs args)
        {
            string hostFolder = UIManager.SelectHost();
            // A cancelled or empty host selection keeps the current host.
            if (!string.IsNullOrEmpty(hostFolder))
            {
                this.txtHost.Text = hostFolder;
            }
        }

        private void OnClearPublicKey(object sender, EventArgs args)
        {
            // Empty strings are saved as the key and comment, which removes the key from the
            // connection.
            this.publicKey = string.Empty;
            this.publicKeyComment = string.Empty;
            this.SetControlStates(sender, args);
        }

        private void OnSetPublicKey(object sender, EventArgs args)
        {
            string fileName = string.Empty;

            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false,  strings =>
            {
                // Only the first returned path is used.
                fileName = strings[0];
            });

            // If no file was chosen, the current key and comment are kept.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                // The fields are assigned only after parsing succeeds, so a file that fails to
                // parse leaves the previous key in place. The error is logged and a generic
                // message is shown.
                DaldevelProtocolsHelper.StringFromPublicKeyFile(fileName, out string blob, out string comment);
                this.publicKey = blob;
                this.publicKeyComment = comment;
                this.SetControlStates(sender, args);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
            }
        }

        private void OnViewComment(object sender, EventArgs args)
        {
            if (!string.IsNullOrEmpty(this.publicKeyComment))
            {
                UIManager.ShowMessage(this.publicKeyComment);
            }
        }

		private void SetControlStates(object sender, EventArgs args)
		{
			// The chained assignment passes the value from right to left, so the entry and both
			// its buttons are enabled only when always-ask is off. When always-ask is on,
			// SaveInConnection writes an empty password.
			this.txtPassword.Sensitive = this.txtPassword.PasswordButtonBox.ButVisibility.Sensitive = this.txtPassword.PasswordButtonBox.ButPasswordGenerator.Sensitive = !this.chkAlwaysAskPassword.Active;
			
			// The PIN, its buttons and the certificate combo follow the smartcard check. Saving,
			// though, reads the check itself rather than these states.
			this.txtPIN.Sensitive = this.txtPIN.PasswordButtonBox.ButVisibility.Sensitive = this.txtPIN.PasswordButtonBox.ButPasswordGenerator.Sensitive = this.cbCertificateMethod.Sensitive = this.chkUseSmartcard.Active;
		}
        #endregion
    }
}
