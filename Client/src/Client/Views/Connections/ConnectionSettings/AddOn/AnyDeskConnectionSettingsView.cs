/*
 * Edits the host and password of an AnyDesk add-on connection. The constructor wires a password
 * entry with a reveal button and a strength meter, loads the stored host and password, and then
 * greys out fields that a host or credential repository supplies. Saving requires a host unless a
 * host repository is used.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;

namespace Client.Views.Connections.ConnectionSettings.AddOn
{
    [EditorForAddOn(typeof(AnyDeskAddOnDescriptor))]
    public class AnyDeskConnectionSettingsView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object]
        private readonly Gtk.Label lblHost;
        [Gtk.Builder.Object]
        private readonly Gtk.Label lblPassword;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtHostName;
        [Gtk.Builder.Object]
        private readonly PasswordStrength txtPasswordStrength;
        private readonly PasswordEntry txtPassword;

        public AnyDeskConnectionSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            // TouchConnection ties the password entry to the edited connection.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butRevealPassword") as Gtk.Button) { TouchConnection = Connection };
            txtPasswordStrength.PasswordEntry = txtPassword;

            LoadSettings();
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The host is required only when no host repository provides it.
            if (!UseHostRepository && string.IsNullOrEmpty(this.txtHostName.Text)) {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHostName);
                return false;
            }

            // The typed host is saved even when a host repository is used, unlike the Winbox view,
            // which clears it.
            connectionToSave.AddOn.Host = this.txtHostName.Text;
            connectionToSave.AddOn.Password = txtPassword.Password;

            return true;
        }

        private void LoadSettings()
        {
            this.txtHostName.Text = Connection.AddOn.Host;
            txtPassword.Password = Connection.AddOn.Password;
            SetControlStates();
        }

        private void SetControlStates()
        {
            this.txtHostName.Sensitive = !UseHostRepository;
            this.lblHost.Sensitive = this.txtHostName.Sensitive;
            // The password can be edited only when no credential repository is used and the data
            // source allows shared passwords. Each label follows its field's state.
            this.txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            this.lblPassword.Sensitive = this.txtPassword.Sensitive;
        }
    }
}
