/*
 * Edits the host, IP, domain, user name and password of group entries. The class attributes
 * register it for the printer, device, server and workstation group descriptors. The constructor
 * wires the password entry to its visibility button and loads the fields from the connection.
 * OptionChanged enables or disables the credential widgets when the credential source changes.
 * SaveInConnection relies on that state: it empties any disabled entry in the credential group
 * before copying the fields into the connection.
 */
using Client.Views.Connections.GroupSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupPrinterConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupDeviceConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupServerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupWorkstationConnectionTypeDescriptor))]
    
    public class PrinterGroupSettingsView : BaseConnectionSettingsView, Interfaces.IOptionChangeAware
    {
        [Builder.Object] private readonly Entry txtDomain;
        
        [Builder.Object] private readonly Entry txtUsername;
        
        [Builder.Object] private readonly Entry txtHost;
        
        [Builder.Object] private readonly Entry txtIp;
        
        /// <summary>
        /// Groups the credential widgets. OptionChanged toggles their sensitivity, and
        /// SaveInConnection empties the disabled entries among them.
        /// </summary>
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        
        private readonly PasswordEntry txtPassword;
        
        public PrinterGroupSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode, GetGladePath())
        {
            PasswordVisibilityButton PasswordVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility")); 
           
            // Wraps the builder's raw password widget together with its visibility button and ties
            // it to the edited connection through TouchConnection.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection,               
            };
            
            LoadSettings(connection);
        }
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Runs before the copy below, so a disabled entry in this group is saved as an empty
            // string rather than its shown text.
            foreach (Widget widget in grpCredentialConnectionID.Widgets)
            {
                var entry = widget as Entry;
                if (entry != null)
                {
                    entry.Text = entry.Sensitive ? entry.Text : string.Empty;
                }
            }
            
            connectionToSave.GroupDetails.Host = txtHost.Text; 
            connectionToSave.GroupDetails.IP = txtIp.Text; 
            connectionToSave.HostDomain = txtDomain.Text; 
            connectionToSave.GroupDetails.UserName = txtUsername.Text; 
            connectionToSave.HostPassword = txtPassword.Password;
            
            return true;
        }
        
        public void OptionChanged(string optionName, object option) 
        {
            // Acts only on the CredentialConnectionID option carrying a CredentialSourceMode. Any
            // other option is ignored.
            if (optionName == "CredentialConnectionID" && option is CredentialSourceMode)
            {
                var selectedCredential = (CredentialSourceMode) option;
                foreach (var widget in grpCredentialConnectionID.Widgets)
                {
                    // The widgets are enabled only for CurrentEntry. Any other mode disables them,
                    // and they are then cleared on save.
                    widget.Sensitive = selectedCredential == CredentialSourceMode.CurrentEntry;
                }
            }
        }
        
        private void LoadSettings(Connection connection)
        {
            txtHost.Text = connection.GroupDetails.Host; 
            txtIp.Text = connection.GroupDetails.IP; 

            txtUsername.Text = connection.HostUserName; 
            txtPassword.Password = connection.HostPassword; 
            txtDomain.Text = connection.HostDomain;
        }
        
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // Keeps the current password when the generator returns null or an empty string.
            txtPassword.Password = !String.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
        
        private void ShowPossibleHost(object sender, EventArgs args)
        {
        }
    }
}
