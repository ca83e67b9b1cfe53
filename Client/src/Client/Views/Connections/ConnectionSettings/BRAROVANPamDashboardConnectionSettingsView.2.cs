/*
 * Loads the BRAROVAN PAM dashboard host, username and Windows-authentication flag from the
 * connection into three controls, and writes them back when the connection is saved. Whether each
 * control can be edited depends on the host and credential repository settings and on the
 * Windows-authentication checkbox. The same rules decide which values are blanked on save, so a
 * value the user cannot edit is stored as an empty string. SetControlStates reads the checkbox, so
 * it must run after the values are loaded and again after every toggle.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Gtk;
using ComboBox = Gtk.ComboBox;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Edits the server URL and the account for a BRAROVAN PAM dashboard connection.
    /// </summary>
    [System.ComponentModel.EditorForTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor))]
    public class BRAROVANPamDashboardConnectionSettingsView : BaseConnectionSettingsView
    {           
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly CheckButton chkUseWindowsAuthentication;
        [Builder.Object] private readonly Entry txtUsername;

        public BRAROVANPamDashboardConnectionSettingsView(Connection credentialsConnection, ConnectionEditMode connectionEditMode) : base(credentialsConnection, connectionEditMode, sourceFile: __SOURCE_FILE__)
        {
            // Loading must come first because SetControlStates reads
            // chkUseWindowsAuthentication.Active, which holds the stored flag only after
            // LoadSettings runs.
            LoadSettings();

            SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Connections of any other type are left untouched and reported as saved, so this view
            // never blocks saving an unrelated connection type.
            if (connectionToSave.ConnectionType != ConnectionType.BRAROVANPamDashboard)
            {
                return true;
            }

            // The URL is required only when the host is not supplied by the host repository.
            if (!UseHostRepository && string.IsNullOrEmpty(txtServer.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }
         
            connectionToSave.BrarovanPamDashboard.Host = UseHostRepository ? string.Empty : txtServer.Text;
            // Windows authentication or a credential repository makes the typed username
            // irrelevant; for example, with the box checked and "admin" typed, Username is saved
            // as an empty string while the flag below is saved as true.
            connectionToSave.BrarovanPamDashboard.Username = UseCredentialRepository || chkUseWindowsAuthentication.Active ? string.Empty : txtUsername.Text;
            connectionToSave.BrarovanPamDashboard.UseWindowsAuthenticaiton = chkUseWindowsAuthentication.Active;
            
            return true;
        }
        
        private void LoadSettings()
        {
            txtServer.Text = Connection.BrarovanPamDashboard.Host;
            txtUsername.Text = Connection.BrarovanPamDashboard.Username;
            chkUseWindowsAuthentication.Active = Connection.BrarovanPamDashboard.UseWindowsAuthenticaiton;
        }

        private void SetControlStates()
        {
            txtServer.Sensitive = !UseHostRepository;
            // Mirrors the save rule for Username, so the username entry is disabled in exactly the
            // cases where its text would be discarded.
            txtUsername.Sensitive = !UseCredentialRepository && !chkUseWindowsAuthentication.Active;
            chkUseWindowsAuthentication.Sensitive = !UseCredentialRepository;
        }

        private void OnUseWindowsAuthenticationToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
