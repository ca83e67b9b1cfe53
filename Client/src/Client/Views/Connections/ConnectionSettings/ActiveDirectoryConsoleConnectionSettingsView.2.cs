/*
 * Edits the Active Directory console settings of a connection. The constructor creates the
 * password, password-strength and port widgets, copies the stored host, LDAPS flag, custom port,
 * user name, domain and password into the controls, and then sets the port selector's default.
 * SaveInConnection writes the same six values back and always returns true. Toggling the LDAPS
 * check box re-runs SetControlStates, so the default port follows it: 636 with LDAPS and 389
 * without. The password-generator and host-browse handlers change their field only when the dialog
 * returns a non-empty string.
 */
using Gtk;
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor))]
    public class ActiveDirectoryConsoleConnectionSettingsView : BaseConnectionSettingsView
    {
#pragma warning disable CS0649
        [UI] private readonly Entry txtHost = default;
        [UI] private readonly Entry txtDomain = default;
        [UI] private readonly CheckButton chkEnableLDAPS = default;
        [UI] private readonly Entry txtUserName = default;
        [UI] private readonly Box boxPortSelector = default;
        private readonly PasswordEntry txtPassword;
        private readonly PortSelectorButton portSelector;
#pragma warning restore CS0649

        public ActiveDirectoryConsoleConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode, GetResourceLocation())
        {
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword")));
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            // The selector is built with 636 as its default. SetControlStates replaces that
            // default after loading, so the stored LDAPS flag decides which default is shown.
            boxPortSelector.Add(portSelector = new PortSelectorButton(636));
            // Subscribed before LoadSettings, so restoring the stored LDAPS flag can already run
            // SetControlStates. portSelector must exist before this line for that call to work.
            chkEnableLDAPS.Toggled += (_, _) => SetControlStates();

            LoadSettings(connection);
            SetControlStates();
        }

        public override bool SaveInConnection(Connection connection)
        {
            connection.ActiveDirectoryConsole.Host = txtHost.Text;
            connection.ActiveDirectoryConsole.IsLDAPS = chkEnableLDAPS.Active;
            // The port is saved even when LDAPS is off, so a custom port survives turning LDAPS
            // off and on again.
            connection.ActiveDirectoryConsole.LDAPSCustomPort = portSelector.Port;
            connection.ActiveDirectoryConsole.UserName = txtUserName.Text;
            connection.ActiveDirectoryConsole.Domain = txtDomain.Text;
            connection.ActiveDirectoryConsole.Password = txtPassword.Password;
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            txtHost.Text = connection.ActiveDirectoryConsole.Host;
            chkEnableLDAPS.Active = connection.ActiveDirectoryConsole.IsLDAPS;
            portSelector.Port = connection.ActiveDirectoryConsole.LDAPSCustomPort;
            txtUserName.Text = connection.ActiveDirectoryConsole.UserName;
            txtDomain.Text = connection.ActiveDirectoryConsole.Domain;
            txtPassword.Password = connection.ActiveDirectoryConsole.Password;
        }

        private void SetControlStates()
        {
            // Only the default changes here; any custom port already in the selector is left as it
            // is.
            portSelector.DefaultPort = chkEnableLDAPS.Active ? 636 : 389;
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(true);
            if (!string.IsNullOrEmpty(password)) txtPassword.Password = password;
        }

        private void OnBrowseHosts(object sender, EventArgs args)
        {
            var host = UIManager.SelectHost();
            if (!string.IsNullOrEmpty(host)) txtHost.Text = host;
        }
    }
}
