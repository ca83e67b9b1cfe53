/*
 * Edits a connection's password-manager credential settings in a GTK form. The constructor copies
 * stored values from Connection.Credentials into the widgets, and the toggle handlers keep widgets
 * enabled or disabled to match the check boxes. SaveInConnection validates the form and writes the
 * values back. OnBrowseCredentials signs in with either the user's account settings or the values
 * entered here, lets the user pick an entry, and records its IDs in selectedAccountID and
 * selectedCredentialID. These two fields carry the selection between construction, browsing and
 * saving, while txtCredentials only shows a display name.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;
using PasswordManagerAccess.Kaspersky;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(KasperskyCredentialResolverConnectionTypeDescriptor))]
    public class KasperskyCredentialSettingsView : BaseConnectionSettingsView
    {
    #pragma warning disable CS0649
        /// <summary>
        /// These fields are set through Builder.ObjectAttribute rather than by assignment in code,
        /// which is why warning CS0649 is silenced around them.
        /// </summary>
        [Builder.ObjectAttribute] readonly CheckButton chkUseMyAccountSettings;
        [Builder.ObjectAttribute] readonly Entry txtEmail;
        [Builder.ObjectAttribute] readonly Button butPasswordVisibility;
        [Builder.ObjectAttribute] readonly CheckButton chkAskPassword;
        [Builder.ObjectAttribute] readonly Button butMasterPasswordVisibility;
        [Builder.ObjectAttribute] readonly CheckButton chkAskMasterPassword;
        [Builder.ObjectAttribute] readonly Entry txtCredentials;
        [Builder.ObjectAttribute] readonly Button butBrowseCredentials;
        [Builder.ObjectAttribute] readonly CheckButton chkPromptWithList;
    #pragma warning restore CS0649
        /// <summary>
        /// Unlike the attributed fields, these are wrapper objects built in the constructor around
        /// raw builder objects.
        /// </summary>
        readonly PasswordEntry txtPassword, txtMasterPassword;

        /// <summary>
        /// Set from the stored connection, replaced by a successful browse, and cleared on save
        /// when the list prompt is chosen.
        /// </summary>
        private string selectedAccountID;
        private string selectedCredentialID;

        public KasperskyCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode, SourcePath())
        {
            // The visibility button wrappers are created before the PasswordEntry objects that
            // receive those buttons, and the wrapper instances are not kept in fields.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), this.butPasswordVisibility);
            // The strength indicator is attached to the login password only, not to the master
            // password.
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butMasterPasswordVisibility"));
            txtMasterPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterPassword"), this.butMasterPasswordVisibility);

            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            // The box is checked only if the stored flag is true and policy allows it, so a stored
            // true under DisableMyAccountSettings shows unchecked.
            this.chkUseMyAccountSettings.Active = Connection.Credentials.KasperskyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;

            this.txtEmail.Text = Connection.Credentials.KasperskyEmail;
            this.txtPassword.Password = Connection.Credentials.KasperskyPassword;
            this.chkAskPassword.Active = Connection.Credentials.KasperskyAlwaysPromptForPassword;
            this.txtMasterPassword.Password = Connection.Credentials.KasperskyMasterPassword;
            this.chkAskMasterPassword.Active = Connection.Credentials.KasperskyAlwaysPromptForMasterPassword;

            this.txtCredentials.Text = Connection.Credentials.KasperskyAccountName;
            this.selectedAccountID = Connection.Credentials.KasperskyAccountID;
            this.selectedCredentialID = Connection.Credentials.KasperskyCredentialID;

            this.chkPromptWithList.Active = Connection.Credentials.KasperskyAlwaysPromptWithList;
        }

        /// <summary>
        /// Checks run in order: email, password, master password, then selection. The first failure
        /// shows a message and returns false before anything is written. The first three checks are
        /// skipped when account settings are used, and each password check is also skipped when its
        /// prompt box is checked, so an empty password with "ask" checked passes.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Validate we have an email and master password.
            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtEmail.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtPassword.Password) && !chkAskPassword.Active)
            {
                UIManager.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(txtMasterPassword.Password) && !chkAskMasterPassword.Active)
            {
                UIManager.ShowValidationMessage(MsgResources.TheMasterPasswordIsRequired);
                return false;
            }

            // Validate we have credentials to lookup when not showing list
            if ((string.IsNullOrEmpty(selectedAccountID) || string.IsNullOrEmpty(selectedCredentialID)) && !chkPromptWithList.Active)
            {
                // This check applies even with account settings in use. It fails if either ID is
                // empty, unless the list prompt is active.
                UIManager.ShowErrorMessage(MsgResources.YouMustSelectACredentialEntry);
                return false;
            }

            // Save account settings.
            connectionToSave.Credentials.KasperskyUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // With account settings in use, the widgets themselves are cleared first, so empty
            // strings and false prompt flags are stored, and the form shows the cleared values if
            // it stays open.
            if (connectionToSave.Credentials.KasperskyUseMyAccountSettings)
            {
                this.txtEmail.Text = string.Empty;
                this.txtPassword.Password = string.Empty;
                chkAskPassword.Active = false;
                this.txtMasterPassword.Password = string.Empty;
                chkAskMasterPassword.Active = false;
            }

            connectionToSave.Credentials.KasperskyEmail = this.txtEmail.Text;
            connectionToSave.Credentials.KasperskyPassword = this.txtPassword.Password;
            connectionToSave.Credentials.KasperskyAlwaysPromptForPassword = chkAskPassword.Active;
            connectionToSave.Credentials.KasperskyMasterPassword = this.txtMasterPassword.Password;
            connectionToSave.Credentials.KasperskyAlwaysPromptForMasterPassword = chkAskMasterPassword.Active;
            connectionToSave.Credentials.KasperskyAlwaysPromptWithList = chkPromptWithList.Active;

            // Choosing the list prompt discards any earlier pick, so an empty name and empty IDs
            // are saved.
            if (connectionToSave.Credentials.KasperskyAlwaysPromptWithList)
            {
                selectedAccountID = String.Empty;
                selectedCredentialID = String.Empty;
                txtCredentials.Text = String.Empty;
            }

            // Save credential settings.
            connectionToSave.Credentials.KasperskyAccountName = this.txtCredentials.Text;
            connectionToSave.Credentials.KasperskyAccountID = selectedAccountID;
            connectionToSave.Credentials.KasperskyCredentialID = selectedCredentialID;

            return true;
        }

        /// <summary>
        /// Gets sign-in values, initializes the manager, and shows the entry picker. Every early
        /// return leaves the previous selection and display name unchanged.
        /// </summary>
        private void OnBrowseCredentials(object sender, EventArgs args)
        {
            string email;
            string password;
            string masterPassword;

            if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // The account-settings dialog opens only when no email is stored yet. If that
                // dialog returns false, browsing stops; otherwise the values are read from
                // UserSettings after it closes.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.KasperskyEmail) && !UIService.ShowMyAccountSettings(MyAccountSettingsType.Kaspersky, Engine))
                    return;

                email = DataSourceManager.UserSettings.KasperskyEmail;
                password = DataSourceManager.UserSettings.KasperskyPassword;
                masterPassword = DataSourceManager.UserSettings.KasperskyMasterPassword;
            }
            else
            {
                string connectionTypeName = BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager;

                email = this.txtEmail.Text;
                password = this.txtPassword.Password;
                if (chkAskPassword.Active)
                {
                    // A prompted value replaces whatever was typed. An empty result from the
                    // prompt ends the browse.
                    password = UIService.ShowLoginPassword(connectionTypeName, ImageResources.CredentialKasperskyLarge);

                    if (string.IsNullOrEmpty(password))
                        return;
                }

                masterPassword = this.txtMasterPassword.Password;
                if (chkAskMasterPassword.Active)
                {
                    masterPassword = UIService.ShowLoginPassword(connectionTypeName, ImageResources.CredentialKasperskyLarge, UIResources.lblMasterPassword);

                    if (string.IsNullOrEmpty(masterPassword))
                        return;
                }
            }

            // On failure, the error message is formatted with the connection type name, and no
            // picker is shown.
            if (!KasperskyManager.Initialize(email, password, masterPassword))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager));
                return;
            }

            ISelectKasperskyPasswordManagerEntryResult result = UIService.ShowSelectKasperskyPasswordManagerEntry();
            if (result.Canceled)
                return;

            Account selectedAccount = result.SelectedAccount;
            Credentials selectedCredential = result.SelectedCredentials;

            string displayName = selectedAccount.Name + "\\" + (String.IsNullOrEmpty(selectedCredential.Name) ? selectedCredential.Username : selectedCredential.Name);
            if (!String.IsNullOrEmpty(selectedAccount.Folder))
                displayName = selectedAccount.Folder + "\\" + displayName;

            txtCredentials.Text = displayName;
            selectedAccountID = selectedAccount.Id;
            selectedCredentialID = selectedCredential.Id;
        }

        /// <summary>
        /// Each password entry stays disabled while its "ask" box is checked, even after account
        /// settings are turned off.
        /// </summary>
        private void OnUseMyAccountSettingsToggle(object sender, EventArgs args)
        {
            this.txtEmail.Sensitive = this.chkAskPassword.Sensitive = this.chkAskMasterPassword.Sensitive = !chkUseMyAccountSettings.Active;
            this.txtPassword.Sensitive = butPasswordVisibility.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAskPassword.Active;
            this.txtMasterPassword.Sensitive = butMasterPasswordVisibility.Sensitive = !chkUseMyAccountSettings.Active && !chkAskMasterPassword.Active;
        }

        private void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
        {
            // Enables the entry and its visibility button only while the password is not prompted
            // for.
            this.butPasswordVisibility.Sensitive = this.txtPassword.Sensitive = !this.chkAskPassword.Active;
        }

        private void OnAlwaysAskMasterPasswordToggle(object sender, EventArgs args)
        {
            this.butMasterPasswordVisibility.Sensitive = this.txtMasterPassword.Sensitive = !chkAskMasterPassword.Active;
        }


        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // With the list prompt on, there is nothing to browse, because SaveInConnection clears
            // the selection anyway.
            this.butBrowseCredentials.Sensitive = this.txtCredentials.Sensitive = !chkPromptWithList.Active;
        }
    }
}
