/*
 * Edits the Active Directory console settings of a connection: host, domain, LDAPS flag, custom
 * port, user name and password. The constructor wraps the password widgets, adds a port selector
 * to its box, loads the stored values and then sets the port selector's default. SaveInConnection
 * copies the widget values back. Toggling LDAPS changes only the port selector's default port, not
 * the stored custom port.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;
using Client.Views.Controls;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Registers this view as the editor shown for connections described by the Active Directory
    /// console descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor))]
    public class ActiveDirectoryConsoleConnectionSettingsView : BaseConnectionSettingsView
    {
        [UI] private Entry txtHost = null;
        [UI] private Entry txtDomain = null;
        [UI] private CheckButton chkEnableLDAPS = null;
        [UI] private Entry txtUserName = null;
        [UI] private Box boxPortSelector = null;
        
        [UI] private PasswordStrength txtPasswordStrength = null;

        /// <summary>
        /// Not bound by the [UI] attribute; the constructor builds it from raw builder objects, so
        /// it is set before LoadSettings runs.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Created in code and placed inside boxPortSelector; its Port value is stored as
        /// LDAPSCustomPort.
        /// </summary>
        private readonly PortSelectorButton portSelector;
        
        public ActiveDirectoryConsoleConnectionSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // Pairs the raw password entry with its reveal button so the visibility toggle acts on
            // this entry.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword")));
            // The strength meter reads from the wrapped entry, so this must follow the line that
            // creates txtPassword.
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;
            // Starts with 636 as its default; SetControlStates then replaces that default with the
            // one matching the LDAPS checkbox.
            this.boxPortSelector.Add(this.portSelector = new PortSelectorButton(636));
            
            // Subscribed before LoadSettings, so loading a different IsLDAPS value already fires
            // this handler.
            this.chkEnableLDAPS.Toggled += (_, _) =>
            {
                SetControlStates();
            };
            
            LoadSettings(connection);
            // Still needed when the stored IsLDAPS matches the checkbox's initial state, because
            // no Toggled event fires then.
            SetControlStates();
        }

    #region BaseConnectionViewMethod
    
        /// <summary>
        /// Always returns true. The port is saved even when LDAPS is off, so a custom port survives
        /// switching LDAPS off and on again.
        /// </summary>
        public override bool SaveInConnection(Business.Connection connection)
        {
            connection.ActiveDirectoryConsole.Host = this.txtHost.Text;
            connection.ActiveDirectoryConsole.IsLDAPS = this.chkEnableLDAPS.Active;
            connection.ActiveDirectoryConsole.LDAPSCustomPort = this.portSelector.Port;
            connection.ActiveDirectoryConsole.UserName = this.txtUserName.Text;
            connection.ActiveDirectoryConsole.Domain = this.txtDomain.Text;
            connection.ActiveDirectoryConsole.Password = this.txtPassword.Password;
            return true;
        }
    
    #endregion

        private void LoadSettings(Business.Connection connection)
        {
            this.txtHost.Text = connection.ActiveDirectoryConsole.Host;
            this.chkEnableLDAPS.Active = connection.ActiveDirectoryConsole.IsLDAPS;
            this.portSelector.Port = connection.ActiveDirectoryConsole.LDAPSCustomPort;
            this.txtUserName.Text = connection.ActiveDirectoryConsole.UserName;
            this.txtDomain.Text = connection.ActiveDirectoryConsole.Domain;
            this.txtPassword.Password = connection.ActiveDirectoryConsole.Password;
        }

        private void SetControlStates()
        {
            // Uses the standard LDAPS port 636 when the checkbox is active, otherwise the LDAP
            // port 389. Only the default changes; a custom Port value is kept.
            this.portSelector.DefaultPort = this.chkEnableLDAPS.Active ? 636 : 389;
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            // The generator is given the complexity rules chosen in the connection's security
            // settings, and only a non-empty result replaces the current password.
            var password = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, Connection.Security.PasswordComplexityId));

            if (!string.IsNullOrEmpty(password))
            {
                this.txtPassword.Password = password;
            }
        }

        private void OnBrowseHosts(object sender, EventArgs args)
        {
            // Leaves the host unchanged unless the host picker returns a non-empty value.
            var host = UIManager.SelectHost();
            if (!string.IsNullOrEmpty(host))
            {
                this.txtHost.Text = host;
            }
        }
    }
}
