/*
 * Edits the user name, domain and password kept in the group details of identity and customer
 * group connections. The constructor wraps the password widgets from the builder, then loads the
 * stored values into the entries. SaveInConnection writes them back, or blanks all three for any
 * other group type. OptionChanged turns the credential widget group on or off as the credential
 * source changes, and that setting decides which entries SaveInConnection blanks before it reads
 * them.
 */
#region Using Directives

using System;

using Client.Interfaces;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Resources;
using Gtk;
using Client.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#endregion

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupIdentityConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupCustomerConnectionTypeDescriptor))]
    public class ContactGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        #region Fields

        private readonly PasswordEntry txtPassword;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;

        #endregion

        #region Constructors

        public ContactGroupSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            // The password is read and written through this wrapper's Password property rather
            // than a raw entry's Text.
            txtPassword                               = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = this.Connection
            };
            // When the data source settings disable shared passwords, the password entry is left
            // insensitive for as long as the view lives.
            txtPassword.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            // This must stay after txtPassword is assigned, because LoadSettings writes to
            // txtPassword.Password.
            LoadSettings();
        }

        #endregion

        #region Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Any group type other than Identity or Customer gets all three credentials cleared,
            // and the controls are not read at all.
            if (connectionToSave.GroupDetails.GroupType != GroupConnectionType.Identity && connectionToSave.GroupDetails.GroupType != GroupConnectionType.Customer)
            {
                connectionToSave.GroupDetails.UserName = string.Empty;
                connectionToSave.GroupDetails.Domain   = string.Empty;
                connectionToSave.GroupDetails.Password = string.Empty;

                return true;
            }

            // Any Entry in the credential size group that is insensitive, for example after
            // OptionChanged switched the source away from Local, is emptied first, so the reads
            // below save an empty string for it instead of stale text.
            foreach (var child in grpCredentialConnectionID.Widgets)
            {
                if (child is Entry entry)
                    entry.Text = entry.Sensitive ? entry.Text : String.Empty;
            }
            connectionToSave.GroupDetails.UserName = txtUsername.Text;
            connectionToSave.GroupDetails.Domain   = txtDomain.Text;
            connectionToSave.GroupDetails.Password = txtPassword.Password;
            return true;
        }

        /// <summary>
        /// Reacts only to the option named CredentialConnectionID carrying a CredentialSourceMode
        /// value; other names or value types are ignored. Local enables every widget in the group,
        /// and any other mode disables them all.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "CredentialConnectionID" && option is CredentialSourceMode)
            {
                CredentialSourceMode credentialOption = (CredentialSourceMode)option;
                foreach (var child in grpCredentialConnectionID.Widgets)
                {
                    child.Sensitive = credentialOption == CredentialSourceMode.Local;
                }
            }
        }

        private void LoadSettings()
        {
            txtUsername.Text = Connection.GroupDetails.UserName;
            txtPassword.Password = Connection.GroupDetails.Password;
            txtDomain.Text = Connection.GroupDetails.Domain;
        }

        /// <summary>
        /// An empty or null result from the generator keeps the current password, so a generator
        /// that returns nothing does not wipe the field.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string generatedPassword = UIManager.ShowPasswordGenerator(true);
            txtPassword.Password = !string.IsNullOrEmpty(generatedPassword) ? generatedPassword : txtPassword.Password;
        }
        #endregion
    }
}
