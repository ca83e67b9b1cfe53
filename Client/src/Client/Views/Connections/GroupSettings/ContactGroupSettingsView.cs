/*
 * Edits the user name, domain and password stored on a contact or customer group connection. The
 * constructor wraps the password widget with a visibility toggle and disables it when the data
 * source disables shared passwords. It then fills the entries from GroupDetails. OptionChanged
 * disables the credential entries when a non-default credential source is chosen. SaveInConnection
 * then blanks any disabled entry before copying the three values back, so disabled fields are
 * saved as empty strings.
 */
using System;
using Client.Interfaces;
using Client.Resources;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.UI.Windows.Dialog;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupIdentityConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupCustomerConnectionTypeDescriptor))]
    public class ContactGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUsername;
        /// <summary>
        /// Holds the credential widgets together; OptionChanged and SaveInConnection both walk its
        /// Widgets to enable and clear them as one set.
        /// </summary>
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;

        private readonly PasswordEntry txtPassword;
        
        public ContactGroupSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, GetSourceFileName())
        {
           
            PasswordVisibilityButton passwordVisibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = this.Connection
            };
            txtPassword.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            LoadSettings();
        }
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Groups of any other type keep no credentials: all three fields are blanked and the
            // save still reports success.
            if (connectionToSave.GroupDetails.GroupType != GroupConnectionType.Contact && connectionToSave.GroupDetails.GroupType != GroupConnectionType.Customer)
            {
                connectionToSave.GroupDetails.UserName = string.Empty;
                connectionToSave.GroupDetails.Domain = string.Empty;
                connectionToSave.GroupDetails.Password = string.Empty;
                return true;
            }

            foreach (Widget o in grpCredentialConnectionID.Widgets)
            {
                Entry ntry = o as Entry;
                if (ntry != null)
                {
                    // An insensitive entry has its text emptied, so credentials disabled by a
                    // non-default credential source do not survive the save; only widgets that are
                    // an Entry are touched.
                    ntry.Text = ntry.Sensitive ? ntry.Text : string.Empty;
                }
            }

            connectionToSave.GroupDetails.UserName = txtUsername.Text;
            connectionToSave.GroupDetails.Domain = txtDomain.Text;
            connectionToSave.GroupDetails.Password = txtPassword.Password;
            
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            if (optionName == nameof(Connection.CredentialConnectionID) && option is CredentialSourceMode mode)
            {
                // Only the enum's default value re-enables the fields; any other mode disables
                // every widget in the group.
                bool value = mode == default(CredentialSourceMode);
                foreach (Widget o in grpCredentialConnectionID.Widgets)
                {
                    o.Sensitive = value;
                }
            }
        }
        
        private void LoadSettings()
        {
            txtUsername.Text = Connection.GroupDetails.UserName;
            txtPassword.Password = Connection.GroupDetails.Password;
            txtDomain.Text = Connection.GroupDetails.Domain;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string pwd = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId));
            // A null or empty result from the generator leaves the current password in place.
            this.txtPassword.Password = (!string.IsNullOrEmpty(pwd) ? pwd : this.txtPassword.Password);
        }
    }
}
