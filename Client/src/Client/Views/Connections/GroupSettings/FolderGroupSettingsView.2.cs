/*
 * Editor view for group connections that loads the user name, domain and password from the
 * connection's group details into entry widgets and writes them back on save. The constructor
 * builds the password entry before calling LoadSettings, which fills it. OptionChanged enables the
 * credential widgets only when no credential source is chosen, and SaveInConnection then saves
 * empty text for any entry left disabled.
 */
using System;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI=Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// These attributes register this view as the editor for five group descriptor types.
    /// </summary>
    [EditorForTypeDescriptor(typeof(GroupFolderConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupCompanyConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSiteConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSoftwareConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupTeamConnectionTypeDescriptor))]
    public class FolderGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        [UI] private readonly Entry txtDomain = null;
        [UI] private readonly Entry txtUsername = null;
        /// <summary>
        /// Widgets in this size group double as the credential set that OptionChanged toggles and
        /// SaveInConnection clears when disabled.
        /// </summary>
        [UI] private readonly SizeGroup grpCredentialConnectionID = null;

        private readonly PasswordEntry txtPassword;

        private int subMode;

        public FolderGroupSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode,
            "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/GroupSettings/FolderGroupSettingsView.cs")
        {
            // The instance is not stored; it is created only for its effect on the visibility
            // button.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection
            };
            // The password entry is disabled when the data source settings turn off shared
            // passwords.
            txtPassword.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;


            // Must run after txtPassword is assigned, because LoadSettings writes to it.
            LoadSettings();
        }
        
        private int SubMode
        {
            get => subMode;
            set
            {
                // Negative values are clamped, so -1 is stored as 0.
                if (value < 0)
                {
                    value = 0;
                }
        
                subMode = value;
            }
        }

        public override Boolean SaveInConnection(Connection connectionToSave)
        {
            // For group types outside these five, all three credentials are blanked and the save
            // still reports success.
            if (connectionToSave.GroupDetails.GroupType != GroupConnectionType.RemoteDesktopFolder &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.Folder &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.Software &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.PasswordList &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.KeyStore)
            {
                connectionToSave.GroupDetails.UserName = String.Empty;
                connectionToSave.GroupDetails.Domain = String.Empty;
                connectionToSave.GroupDetails.Password = String.Empty;

                return true;
            }

            // A disabled entry has its text emptied first, so the assignments below read an empty
            // string for it.
            foreach (Widget widget in grpCredentialConnectionID.Widgets)
            {
                if (widget is Entry entry)
                {
                    entry.Text = entry.Sensitive ? entry.Text : String.Empty;
                }
            }


            connectionToSave.GroupDetails.UserName = txtUsername.Text;
            connectionToSave.GroupDetails.Domain = txtDomain.Text;
            connectionToSave.GroupDetails.Password = txtPassword.Password;

            return true;
        }
        
        public void OptionChanged(string optionName, object option)
        {
            // Other option names, or values that are not a CredentialSourceMode, are ignored.
            if (optionName == "CredentialConnectionID" && option is CredentialSourceMode credentialSourceMode)
            {
                foreach (Widget widget in grpCredentialConnectionID.Widgets)
                {
                    // Each credential widget is editable only when the mode is None.
                    widget.Sensitive = credentialSourceMode == CredentialSourceMode.None;
                }
            }
        }

        private void LoadSettings()
        {
            SubMode = (int)Connection.SubMode;

            txtUsername.Text = Connection.GroupDetails.UserName;
            txtPassword.Password = Connection.GroupDetails.Password ;
            txtDomain.Text = Connection.GroupDetails.Domain;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator(true, null, null);

            // A null or empty result from the generator keeps the current password.
            txtPassword.Password =!string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
    }
}
