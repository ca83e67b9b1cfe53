/*
 * Edits a Winbox add-on connection: host, port, user name, password and free-form other
 * parameters. The constructor builds the password entry with a button box and strength meter, and
 * a port button that defaults to 8291. It then loads the stored values and greys out the host and
 * password fields when a repository supplies them. Saving checks that a host is present and writes
 * every field back.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.ConnectionSettings.AddOn
{
    [EditorForAddOn(typeof(WinboxAddOnDescriptor))]
    public class WinboxConnectionSettingsView : BaseConnectionSettingsView
    {
        private const int DEFAULT_PORT = 8291;
        [Gtk.Builder.Object]
        private readonly Gtk.Label lblHost;
        [Gtk.Builder.Object]
        private readonly Gtk.Label lblPassword;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtHostName;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtUsername;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtOtherParameters;
        [Gtk.Builder.Object]
        private readonly PasswordStrength txtPasswordStrength;
        private readonly PasswordEntry txtPassword;
        private readonly PortButton butPort;

        public WinboxConnectionSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordBtns"), true, true, false)) { TouchConnection = Connection };
            txtPasswordStrength.PasswordEntry = txtPassword;
            // DEFAULT_PORT is the value the port button treats as its default.
            butPort = new PortButton(Builder.GetRawOwnedObject("butPort")) { DefaultPort = DEFAULT_PORT };

            LoadSettings();
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!UseHostRepository && string.IsNullOrEmpty(txtHostName.Text)) {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHostName);
                return false;
            }

            // When a host repository is used, an empty host is stored, so a typed host is
            // discarded.
            connectionToSave.AddOn.Host = UseHostRepository ? string.Empty : txtHostName.Text;
            connectionToSave.AddOn.Port = butPort.Port;
            // The user name is trimmed, so " admin " is saved as "admin"; the password is saved as
            // typed.
            connectionToSave.AddOn.UserName = txtUsername.Text.Trim();
            connectionToSave.AddOn.Password = txtPassword.Password;
            // The field name and the empty default must match the GetStringField call in
            // LoadSettings, or the value will not round-trip.
            connectionToSave.AddOn.SetStringField("OtherParameters", txtOtherParameters.Text, "");

            return true;
        }

        private void LoadSettings()
        {
            txtHostName.Text = Connection.AddOn.Host;
            butPort.Port = Connection.AddOn.Port;
            txtUsername.Text = Connection.AddOn.UserName;
            txtPassword.Password = Connection.AddOn.Password;
            txtOtherParameters.Text = Connection.AddOn.GetStringField("OtherParameters", "");
        }

        private void SetControlStates()
        {
            // These are the same rules as in the AnyDesk view: the host is editable only without a
            // host repository, and the password only without a credential repository and when
            // shared passwords are enabled.
            this.txtHostName.Sensitive = !UseHostRepository;
            this.lblHost.Sensitive = this.txtHostName.Sensitive;
            txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            lblPassword.Sensitive = txtPassword.Sensitive;
        }
    }
}
