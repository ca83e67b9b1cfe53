/*
 * Edits the PassPortal credential settings of a connection: the host, given either as an endpoint
 * name or a full URL, the account email and master password or the user's own account settings,
 * the organization passphrase, and one selected password entry. The selected entry's client name,
 * credential type, user name and description live in the four rows of storeInfo behind private
 * properties, while its id and client id live in fields. LoadSettings fills all of these from the
 * connection, OnBrowse replaces them from a selection dialog, and SaveInConnection validates them
 * and writes them back. Each toggle and host-change handler calls SetControlStates, whose
 * Sensitive flags also decide which secrets SaveInConnection keeps.
 */
namespace Client.Views.Connections.CredentialSettings
{
    using System;
    using Client.Utils;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using Gdk;
    using Gtk;

    [EditorForTypeDescriptor(typeof(PassPortalCredentialResolverConnectionTypeDescriptor))]
    public class PassPortalCredentialSettingsView : BaseConnectionSettingsView
    {
        private const int INFO_COLUMN_NAME = 0;
        private const int INFO_COLUMN_VALUE = 1;
        private const int COMBO_BOX_COLUMN_NAME = 0;
        private const int COMBO_BOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly ComboBox cbHost = null!;
        [Builder.Object]
        private readonly ListStore storeHost = null!;
        [Builder.Object]
        private readonly ComboBox cbEndpoint = null!;
        [Builder.Object]
        private readonly Entry txtUrl = null!;
        [Builder.Object]
        private readonly Entry txtEmail = null!;
        [Builder.Object]
        private readonly CheckButton chkPromptPassphrase = null!;
        [Builder.Object]
        private readonly TreeView treeInfo = null!;
        [Builder.Object]
        private readonly ListStore storeInfo = null!;
        [Builder.Object]
        private readonly CheckButton chkPromptList = null!;
        [Builder.Object]
        private readonly CheckButton chkUseMyAccountSettings = null!;
        [Builder.Object]
        private readonly SizeGroup sgEndPoint = null!;
        [Builder.Object]
        private readonly SizeGroup sgUrl = null!;
        [Builder.Object]
        private readonly SizeGroup sgPromptList = null!;
        [Builder.Object]
        private readonly SizeGroup sgPromptPassphrase = null!;
        [Builder.Object]
        private readonly Button butPasswordVisibility = null!;

        private readonly PasswordEntry txtMasterPassword;
        private readonly PasswordEntry txtPassphrase;

        /// <summary>
        /// Row iterators captured in the constructor; each property reads or writes column 1 of its
        /// row.
        /// </summary>
        private readonly TreeIter iterClient;
        private readonly TreeIter iterCredential;
        private readonly TreeIter iterUsername;
        private readonly TreeIter iterDescription;

        public PassPortalCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // These wrappers are created only for their effect on the two buttons; the references
            // are not stored.
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"));
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPassphraseVisibility"));

            txtMasterPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtMasterPassword"), this.Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = connection };
            txtPassphrase = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassphrase"), this.Builder.GetObject("butPassphraseVisibility") as Button) { TouchConnection = connection };

            // Each row starts with its label in column 0 and an empty value in column 1. Append
            // order sets the display order, and the iterators must exist before LoadSettings
            // writes through the properties.
            iterClient = storeInfo.AppendValues(UIResources.lblClientName, string.Empty);
            iterCredential = storeInfo.AppendValues(UIResources.lblCredentialType, string.Empty);
            iterUsername = storeInfo.AppendValues(UIResources.lblUserName, string.Empty);
            iterDescription = storeInfo.AppendValues(UIResources.lblDescription, string.Empty);

            LoadSettings();
        }

        /// <summary>
        /// Ids of the selected entry, held here only and never shown in the info list.
        /// </summary>
        private string id;
        private string clientId;

        private string ClientName
        {
            get => (string)this.storeInfo.GetValue(this.iterClient, 1);
            set => this.storeInfo.SetValue(this.iterClient, 1, value);
        }

        private string CredentialType
        {
            get => (string)this.storeInfo.GetValue(this.iterCredential, 1);
            set => this.storeInfo.SetValue(this.iterCredential, 1, value);
        }

        private string Username
        {
            get => (string)this.storeInfo.GetValue(this.iterUsername, 1);
            set => this.storeInfo.SetValue(this.iterUsername, 1, value);
        }

        private string Description
        {
            get => (string)this.storeInfo.GetValue(this.iterDescription, 1);
            set => this.storeInfo.SetValue(this.iterDescription, 1, value);
        }

        private string Url
        {
            get
            {
                if (!this.cbHost.GetActiveIter(out TreeIter mode))
                {
                    return string.Empty;
                }

                switch ((PassPortalHostMode)this.storeHost.GetValue(mode, 1))
                {
                    case PassPortalHostMode.Endpoint:
                        return $"https://{this.cbEndpoint.Entry.Text}.passportalmsp.com";
                    case PassPortalHostMode.Url:
                        return this.txtUrl.Text;
                    default:
                        return string.Empty;
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The email is needed only when the user's own account settings are not used.
            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, this.txtEmail);
                return false;
            }

            // The master password is additionally waived when the data source disables shared
            // passwords.
            if (!this.chkUseMyAccountSettings.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword && string.IsNullOrEmpty(this.txtMasterPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtMasterPassword);
                return false;
            }

            // A blank passphrase is allowed only if it will be prompted for.
            if (string.IsNullOrEmpty(this.txtPassphrase.Password) && !this.chkPromptPassphrase.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePassphraseIsRequired, this.txtPassphrase);
                return false;
            }

            // An entry counts as selected when any one of id, client id, client name, description
            // or user name is non-empty. Prompting with the list at connect time waives the check.
            if (string.IsNullOrEmpty(this.id) && string.IsNullOrEmpty(this.clientId) && string.IsNullOrEmpty(this.ClientName) && string.IsNullOrEmpty(this.Description) && string.IsNullOrEmpty(this.Username) && !this.chkPromptList.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.APasswordMustBeSelected);
                return false;
            }

            // With no active host row the save fails without any message.
            if (!this.cbHost.GetActiveIter(out TreeIter mode))
            {
                return false;
            }

            switch ((PassPortalHostMode)this.storeHost.GetValue(mode, 1))
            {
                case PassPortalHostMode.Endpoint:
                    if (string.IsNullOrEmpty(this.cbEndpoint.Entry.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return false;
                    }

                    break;
                case PassPortalHostMode.Url:
                    if (string.IsNullOrEmpty(this.txtUrl.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return false;
                    }

                    if (!this.txtUrl.Text.ToLowerInvariant().StartsWith("http://") && !this.txtUrl.Text.ToLowerInvariant().StartsWith("https://") && !UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue))
                    {
                        return false;
                    }

                    break;
            }

            var mode_value = (PassPortalHostMode)this.storeHost.GetValue(mode, 1);

            // Stored as false whenever policy disables account settings, even if the box is
            // checked.
            connectionToSave.Credentials.PassPortalUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // Sensitivity, set by SetControlStates, decides what is stored: a disabled field saves
            // an empty string rather than its text.
            connectionToSave.Credentials.PassPortalUsername = this.txtEmail.Sensitive ? this.txtEmail.Text : string.Empty;
            connectionToSave.Credentials.PassPortalPassword = this.txtMasterPassword.Sensitive ? this.txtMasterPassword.Password : string.Empty;

            connectionToSave.Credentials.PassPortalPromptForOrganizationPassphrase = this.chkPromptPassphrase.Active;
            connectionToSave.Credentials.PassPortalOrganizationPassphrase = this.txtPassphrase.Sensitive ? this.txtPassphrase.Password : string.Empty;

            connectionToSave.Credentials.PassPortalHostMode = mode_value;
            // Only the field for the chosen mode keeps a value and the other is cleared; any other
            // mode leaves both unchanged.
            switch (mode_value)
            {
                case PassPortalHostMode.Endpoint:
                    connectionToSave.Credentials.PassPortalEndPoint = this.cbEndpoint.Entry.Text;
                    connectionToSave.Credentials.PassPortalUrl = string.Empty;
                    break;
                case PassPortalHostMode.Url:
                    connectionToSave.Credentials.PassPortalEndPoint = string.Empty;
                    connectionToSave.Credentials.PassPortalUrl = this.txtUrl.Text;
                    break;
            }

            connectionToSave.Credentials.PassPortalPromptWithPasswordList = this.chkPromptList.Active;
            // When the list is prompted at connect time, every stored selection field is cleared.
            connectionToSave.Credentials.PassPortalPasswordClientID = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.clientId : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordID = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.id : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordDescription = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.Description : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordClientName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.ClientName : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordUserName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.Username : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordCredentialName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.CredentialType : string.Empty;

            return true;
        }

        private void LoadSettings()
        {
            cbHost.PopulateLocalized(value => value == Connection.Credentials.PassPortalHostMode);
            // The same policy override as in SaveInConnection, so a disabled policy always shows
            // the box unchecked.
            chkUseMyAccountSettings.Active = Connection.Credentials.PassPortalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;

            this.cbEndpoint.Entry.Text = Connection.Credentials.PassPortalEndPoint;
            this.txtUrl.Text = Connection.Credentials.PassPortalUrl;
            this.txtEmail.Text = Connection.Credentials.PassPortalUsername;
            this.txtMasterPassword.Password = Connection.Credentials.PassPortalPassword;

            this.txtPassphrase.Password = Connection.Credentials.PassPortalOrganizationPassphrase;
            this.chkPromptPassphrase.Active = Connection.Credentials.PassPortalPromptForOrganizationPassphrase;

            this.chkPromptList.Active = Connection.Credentials.PassPortalPromptWithPasswordList;
            this.id = Connection.Credentials.PassPortalPasswordID;
            this.clientId = Connection.Credentials.PassPortalPasswordClientID;
            this.ClientName = Connection.Credentials.PassPortalPasswordClientName;
            this.CredentialType = Connection.Credentials.PassPortalPasswordCredentialName;
            this.Username = Connection.Credentials.PassPortalPasswordUserName;
            this.Description = Connection.Credentials.PassPortalPasswordDescription;
        }

        /// <summary>
        /// Does nothing when no host row is active. Size groups serve here as widget lists:
        /// endpoint widgets are shown only in Endpoint mode and URL widgets only in Url mode. The
        /// master password and its reveal button are disabled together under the same rule
        /// SaveInConnection uses. The prompt checkboxes disable their related inputs.
        /// </summary>
        private void SetControlStates()
        {
            if (!this.cbHost.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            var hostMode = (PassPortalHostMode)this.storeHost.GetValue(iter, 1);

            this.sgEndPoint.Widgets.ForEach(widget => widget.Visible = hostMode == PassPortalHostMode.Endpoint);
            this.sgUrl.Widgets.ForEach(widget => widget.Visible = hostMode == PassPortalHostMode.Url);

            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtEmail.Sensitive = !chkUseMyAccountSettings.Active;
            this.butPasswordVisibility.Sensitive = this.txtMasterPassword.Sensitive = !chkUseMyAccountSettings.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            this.sgPromptList.Widgets.ForEach(widget => widget.Sensitive = !this.chkPromptList.Active);
            this.sgPromptPassphrase.Widgets.ForEach(widget => widget.Sensitive = !this.chkPromptPassphrase.Active);
        }

        /// <summary>
        /// Repeats the host checks from SaveInConnection before contacting the service, but not the
        /// email or password checks.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            // Validation
            if (!cbHost.GetActiveIter(out TreeIter iter))
            {
                return;
            }


            var hostMode = (PassPortalHostMode)this.storeHost.GetValue(iter, 1);
            switch (hostMode)
            {
                case PassPortalHostMode.Endpoint:
                    if (string.IsNullOrEmpty(this.cbEndpoint.Entry.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return;
                    }
                    break;
                case PassPortalHostMode.Url:
                    if (string.IsNullOrEmpty(this.txtUrl.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return;
                    }

                    if (!this.txtUrl.Text.ToLowerInvariant().StartsWith("http://") && !this.txtUrl.Text.ToLowerInvariant().StartsWith("https://") && !UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue))
                    {
                        return;
                    }

                    break;
            }

            string passphrase;
            // When the passphrase is to be prompted, an empty or cancelled answer aborts the
            // browse.
            if (this.chkPromptPassphrase.Active)
            {
                passphrase = UIService.ShowPassPortalOrganizationPassphrase();
                if (string.IsNullOrEmpty(passphrase))
                {
                    return;
                }
            }
            else
            {
                passphrase = this.txtPassphrase.Password;
            }

            // Credentials are passed as typed, whether or not their fields are currently enabled.
            var selection = UIService.ShowSelectPassPortalEntry(this.Url, this.txtEmail.Text, this.txtMasterPassword.Password, passphrase, string.Empty, null);

            // A cancelled selection leaves the previous entry as it was.
            if (selection.Canceled)
            {
                return;
            }

            // All six values are replaced together; they reach the connection only when the view
            // is saved.
            this.id = selection.ID;
            this.clientId = selection.ClientID;
            this.ClientName = selection.ClientName;
            this.Description = selection.Description;
            this.Username = selection.Username;
            this.CredentialType = selection.CredentialName;
        }

        /// <summary>
        /// Each of these handlers only recomputes the widget states from the current selections.
        /// </summary>
        private void OnHostChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnPromptForPassphraseToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnUseMyAccountSettingsToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
