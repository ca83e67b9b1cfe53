using Business = Daldevel.RemoteDesktopManager.Business;
using System;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.Base;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// The code-behind class for the PrinterGroupSettingsView Gtk 3.24 widget.
    /// </summary>
    [EditorForTypeDescriptorAttribute(typeof(GroupPrinterConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupDeviceConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupServerConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupWorkstationConnectionTypeDescriptor))]
    public class PrinterGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        #region Widgets

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtDomain' widget.
        /// </summary>
        [Builder.Object]
        private readonly Entry txtDomain;

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtUsername' widget.
        /// </summary>
        [Builder.Object]
        private readonly Entry txtUsername;

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtHost' widget.
        /// </summary>
        [Builder.Object]
        private readonly Entry txtHost;

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtIp' widget.
        /// </summary>
        [Builder.Object]
        private readonly Entry txtIp;

        /// <summary>
        /// The <see cref="SizeGroup"/> representing the 'grpCredentialConnectionID' widget.
        /// </summary>
        [Builder.Object]
        private readonly SizeGroup grpCredentialConnectionID;

        /// <summary>
        /// The <see cref="PasswordEntry"/> representing the 'txtPassword' widget.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Public constructor for the PrinterGroupSettingsView class.
        /// </summary>
        public PrinterGroupSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base (engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/GroupSettings/PrinterGroupSettingsView.cs")
        {
            // Built before the PasswordEntry, which is handed the same butPasswordVisibility
            // button; the instance itself is not kept.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));

            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection,
            };

            // Runs after txtPassword exists, since LoadSettings writes its Password.
            LoadSettings(connection);
        }

        #endregion

        #region ISaveConnection

        /// <summary>
        /// Saves any changes to the connection.
        /// </summary>
        /// <param name="connectionToSave">The connection to save.</param>
        /// <returns><c>true</c> if there were no validation errors; otherwise, <c>false</c>.</returns>
        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // Disabled credential entries are emptied first, so values left behind while the
            // credential source is not PreSelected are not saved.
            foreach (var widget in grpCredentialConnectionID.Widgets)
            {
                if (widget is Entry entry)
                {
                    entry.Text = entry.Sensitive ? entry.Text : string.Empty;
                }
            }

            // Host and IP go into GroupDetails, while domain and password go onto the connection's
            // host fields.
            connectionToSave.GroupDetails.Host = txtHost.Text;
            connectionToSave.GroupDetails.IP = txtIp.Text;
            connectionToSave.HostDomain = txtDomain.Text;
            connectionToSave.HostUserName = txtUsername.Text;
            connectionToSave.HostPassword = txtPassword.Password;

            return true;
        }
        
        #endregion

        /// <summary>
        /// Credential widgets are enabled only while the source is PreSelected; any other option
        /// name is ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == nameof(Connection.CredentialConnectionID) && option is CredentialSourceMode credentialSource)
            {
                foreach (var widget in grpCredentialConnectionID.Widgets)
                {
                    widget.Sensitive = credentialSource == CredentialSourceMode.PreSelected;
                }
            }
        }

        /// <summary>
        /// Loads all settings from the given connection.
        /// </summary>
        /// <param name="connection">The connection to read from.</param>
        private void LoadSettings(Business.Connection connection)
        {
            // Host and IP come from GroupDetails; user name, password and domain come from the
            // connection's host fields.
            txtHost.Text = connection.GroupDetails.Host;
            txtIp.Text = connection.GroupDetails.IP;
            txtUsername.Text = connection.HostUserName;
            txtPassword.Password = connection.HostPassword;
            txtDomain.Text = connection.HostDomain;
        }

        #region Events

        /// <summary>
        /// Updates the password with a generated one.
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="args">Information about the event.</param>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // A null or empty result, such as from a cancelled generator, keeps the current
            // password.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void ShowPossibleHost(object sender, EventArgs args)
        {

        }

        #endregion
    }
}
