/*
 * Edits the user name, domain and password stored on several folder-like group types. The
 * constructor wraps the builder's password and visibility-button widgets, disables the password
 * when the data source turns off shared passwords, and then loads the stored values. OptionChanged
 * enables or disables every widget in the credential size group according to the chosen credential
 * source. SaveInConnection empties any entry in that group left disabled before copying the fields
 * back, so a disabled entry is saved as empty text.
 */
using System;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.Base;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// The code-behind class for the FolderGroupSettingsView Gtk 3.24 widget.
    /// </summary>
    [EditorForTypeDescriptorAttribute(typeof(GroupFolderConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupCompanyConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupSiteConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupSoftwareConnectionTypeDescriptor))]
    [EditorForTypeDescriptorAttribute(typeof(GroupTeamConnectionTypeDescriptor))]
    public class FolderGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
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
        /// The <see cref="SizeGroup"/> representing the 'grpCredentialConnectionID' widget.
        /// </summary>
        [Builder.Object]
        private readonly SizeGroup grpCredentialConnectionID;
        
        /// <summary>
        /// The <see cref="PasswordEntry"/> representing the 'txtPassword' widget.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        #endregion

        #region Members

        /// <summary>
        /// Holds the value copied from the connection's SubMode at load time; it is written through
        /// SubMode, so it never goes below zero.
        /// </summary>
        private int subMode = 0;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Public constructor for the FolderGroupSettingsView class.
        /// </summary>
        public FolderGroupSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base (engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/GroupSettings/FolderGroupSettingsView.cs")
        {
            // Only the construction of the visibility-button wrapper matters here; the instance
            // itself is not kept.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));

            // Wraps the raw 'txtPassword' builder object, pairs it with the same visibility
            // button, and ties it to the edited connection through TouchConnection.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection,
            };

            // The password is still filled by LoadSettings afterwards, even when the entry is
            // disabled here.
            txtPassword.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            LoadSettings();
        }

        #endregion

        #region Properties

        private int SubMode
        {
            get => subMode;
            set
            {
                // Clamps negative input to zero: assigning -3 stores 0, while 5 stores 5.
                if (value < 0)
                {
                    value = 0;
                }

                subMode = value;
            }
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
            // Only company, folder, Mac, team and site groups keep credentials. Any other group
            // type has its user name, domain and password wiped to empty, and the save still
            // succeeds.
            if (connectionToSave.GroupDetails.GroupType != GroupConnectionType.CompanyGroup &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.FolderGroup &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.MacGroup &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.TeamGroup &&
                connectionToSave.GroupDetails.GroupType != GroupConnectionType.SiteGroup)
            {
                connectionToSave.GroupDetails.UserName = string.Empty;
                connectionToSave.GroupDetails.Domain = string.Empty;
                connectionToSave.GroupDetails.Password = string.Empty;

                return true;
            }

            // Entries disabled by OptionChanged have their text cleared, both in the widget and in
            // the saved value, so credentials hidden by a non-preselected source are not
            // persisted.
            foreach (var widget in grpCredentialConnectionID.Widgets)
            {
                if (widget is Entry entry)
                {
                    entry.Text = entry.Sensitive ? entry.Text : string.Empty;
                }
            }

            // No validation happens here, so the save always succeeds once the values are copied.
            connectionToSave.GroupDetails.UserName = txtUsername.Text;
            connectionToSave.GroupDetails.Domain = txtDomain.Text;
            connectionToSave.GroupDetails.Password = txtPassword.Password;

            return true;
        }
        
        #endregion

        public void OptionChanged(string optionName, object option)
        {
            // Reacts only to the CredentialConnectionID option when it carries a
            // CredentialSourceMode. PreSelected enables every widget in the group, and any other
            // mode disables them, which SaveInConnection then turns into empty values.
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
        private void LoadSettings()
        {
            // Goes through the clamping setter, so a negative stored SubMode loads as 0.
            SubMode = Connection.SubMode;
            txtUsername.Text = Connection.GroupDetails.UserName;
            txtPassword.Password = Connection.GroupDetails.Password;
            txtDomain.Text = Connection.GroupDetails.Domain;
        }

        /// <summary>
        /// Updates the password with a generated one.
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="args">Information about the event.</param>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // The generator receives the complexity rules chosen in the connection's security
            // settings.
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // A null or empty result leaves the current password unchanged.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
    }
}
