/*
 * Edits the host, username and Windows-authentication flag of a BRAROVAN PAM dashboard connection
 * in a Gtk form. The constructor copies the stored values into the widgets and then decides which
 * widgets are editable. SaveInConnection validates the server and writes the values back.
 * Editability depends on UseHostRepository, UseCredentialRepository and the checkbox, and toggling
 * the checkbox reruns SetControlStates.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Task = System.Threading.Tasks.Task;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

// ReSharper disable AccessToDisposedClosure

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor))]
    public class BRAROVANPamDashboardConnectionSettingsView : BaseConnectionSettingsView
    {
        // Settings
        [UI] private readonly Entry txtServer;
        [UI] private readonly CheckButton chkUseWindowsAuthentication;
        [UI] private readonly Entry txtUsername;

        public BRAROVANPamDashboardConnectionSettingsView(ConnectionEngine engine, Connection credentialsConnection,
            ConnectionEditMode connectionEditMode) : base(engine, credentialsConnection, connectionEditMode)
        {
            // LoadSettings must run before SetControlStates, because the username's sensitivity
            // reads the checkbox state that LoadSettings sets.
            this.LoadSettings();
            this.SetControlStates();
        }
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Other connection types return true without any write, so they pass through this
            // view.
            if (connectionToSave.ConnectionType != ConnectionType.BRAROVANPamDashboard)
                return true;
            // The server text is only required when the host does not come from the repository;
            // with UseHostRepository true, empty text passes.
            if (this.UseHostRepository == false && string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            connectionToSave.BrarovanPamDashboard.Host = this.UseHostRepository ? string.Empty : this.txtServer.Text;
            // The username is blanked when credentials come from the repository or Windows
            // authentication is checked, so a typed name is not stored alongside those modes.
            connectionToSave.BrarovanPamDashboard.Username = this.UseCredentialRepository || this.chkUseWindowsAuthentication.Active
                ? string.Empty
                : this.txtUsername.Text;
            connectionToSave.BrarovanPamDashboard.UseWindowsAuthenticaiton = this.chkUseWindowsAuthentication.Active;

            return true;
        }

        private void LoadSettings()
        {
            this.txtServer.Text = this.Connection.BrarovanPamDashboard.Host;
            this.txtUsername.Text = this.Connection.BrarovanPamDashboard.Username;
            this.chkUseWindowsAuthentication.Active = this.Connection.BrarovanPamDashboard.UseWindowsAuthenticaiton;
        }
        private void SetControlStates()
        {
            this.txtServer.Sensitive = this.UseHostRepository == false;
            // The username stays editable only when neither the credential repository nor Windows
            // authentication supplies the identity.
            this.txtUsername.Sensitive = this.UseCredentialRepository == false && this.chkUseWindowsAuthentication.Active == false;
            this.chkUseWindowsAuthentication.Sensitive = this.UseCredentialRepository == false;
        }

        private void OnUseWindowsAuthenticationToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
