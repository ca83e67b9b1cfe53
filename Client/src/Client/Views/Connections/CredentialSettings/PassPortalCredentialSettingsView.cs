/*
 * Edits credentials that come from a PassPortal password entry. These cover the account (email and
 * master password, or "my account" settings), the organization passphrase, the host as either a
 * standard endpoint or a custom URL, and the chosen password entry. The chosen entry is shown in a
 * two-column info list whose four rows are appended in the constructor and read and written
 * through the ClientName, CredentialType, Username and Description properties; its numeric ids are
 * kept as strings in id and clientId. LoadSettings fills the widgets, the toggle and host-change
 * handlers call SetControlStates to show or disable widgets, and OnBrowse lets the user pick an
 * entry. SaveInConnection validates everything and writes it back, returning false on the first
 * failure.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptorAttribute(typeof(PassPortalCredentialResolverConnectionTypeDescriptor))]
    public class PassPortalCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes of storeInfo: the row label is in column 0 and the editable value in
        /// column 1.
        /// </summary>
        private const int INFO_COLUMN_NAME = 0;
        private const int INFO_COLUMN_VALUE = 1;

        /// <summary>
        /// Column indexes of storeHost: the localized label is in column 0 and the
        /// PassPortalHostMode value in column 1.
        /// </summary>
        private const int COMBO_BOX_COLUMN_NAME = 0;
        private const int COMBO_BOX_COLUMN_VALUE = 1;

        #region Builder Widgets

        [Builder.Object] private readonly ComboBox cbHost;
        [Builder.Object] private readonly ListStore storeHost;
        [Builder.Object] private readonly ComboBox cbEndpoint;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly CheckButton chkPromptPassphrase;
        [Builder.Object] private readonly TreeView treeInfo;
        [Builder.Object] private readonly ListStore storeInfo;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly SizeGroup sgEndPoint;
        [Builder.Object] private readonly SizeGroup sgUrl;
        [Builder.Object] private readonly SizeGroup sgPromptList;
        [Builder.Object] private readonly SizeGroup sgPromptPassphrase;
        [Builder.Object] private readonly Button butPasswordVisibility;

        private  readonly PasswordEntry txtMasterPassword;
        private  readonly PasswordEntry txtPassphrase;

        /// <summary>
        /// Row handles returned by AppendValues in the constructor; the four info properties read
        /// and write through them, so the rows must exist before LoadSettings runs.
        /// </summary>
        private readonly TreeIter iterClient;
        private readonly TreeIter iterCredential;
        private readonly TreeIter iterUsername;
        private readonly TreeIter iterDescription;

        /// <summary>
        /// Ids of the selected password and client as strings, where empty means no selection:
        /// LoadSettings turns a negative stored id into empty, and SaveInConnection turns any
        /// unparsable text back into -1.
        /// </summary>
        private string id;
        private string clientId;

        private string ClientName
        {
            get => (string)this.storeInfo.GetValue(this.iterClient, INFO_COLUMN_VALUE);
            set => this.storeInfo.SetValue(this.iterClient, INFO_COLUMN_VALUE, value);
        }

        private string CredentialType
        {
            get => (string)this.storeInfo.GetValue(this.iterCredential, INFO_COLUMN_VALUE);
            set => this.storeInfo.SetValue(this.iterCredential, INFO_COLUMN_VALUE, value);
        }

        private string Username
        {
            get => (string)this.storeInfo.GetValue(this.iterUsername, INFO_COLUMN_VALUE);
            set => this.storeInfo.SetValue(this.iterUsername, INFO_COLUMN_VALUE, value);
        }

        private string Description
        {
            get => (string)this.storeInfo.GetValue(this.iterDescription, INFO_COLUMN_VALUE);
            set => this.storeInfo.SetValue(this.iterDescription, INFO_COLUMN_VALUE, value);
        }

        /// <summary>
        /// Builds the server address from the active host mode. Standard inserts the endpoint
        /// entry's text as the first label of the fixed https host in the format string; Custom
        /// returns the URL entry exactly as typed. No active row, or any other mode, yields an
        /// empty string.
        /// </summary>
        private string Url
        {
            get
            {
                if (!this.cbHost.GetActiveIter(out var iter))
                {
                    return string.Empty;
                }

                switch ((PassPortalHostMode)this.storeHost.GetValue(iter, COMBO_BOX_COLUMN_VALUE))
                {
                    case PassPortalHostMode.Standard:
                        return $"https://{this.cbEndpoint.Entry.Text}.passportalmsp.com";
                    case PassPortalHostMode.Custom:
                        return this.txtUrl.Text;
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region Constructors

        public PassPortalCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPassphraseVisibility"));
            // Each PasswordEntry wraps a masked entry together with the visibility button fetched
            // from the builder under the matching name.
            this.txtMasterPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterPassword"), Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.Connection };
            this.txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), Builder.GetObject("butPassphraseVisibility") as Button) { TouchConnection = this.Connection };

            // The rows are appended in this fixed order with empty values; LoadSettings fills them
            // afterwards through the properties.
            this.iterClient = this.storeInfo.AppendValues(UIResources.lblClientName, string.Empty);
            this.iterCredential = this.storeInfo.AppendValues(UIResources.lblCredentialType, string.Empty);
            this.iterUsername = this.storeInfo.AppendValues(UIResources.lblUserName, string.Empty);
            this.iterDescription = this.storeInfo.AppendValues(UIResources.lblDescription, string.Empty);

            LoadSettings();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The checks run in order, and the first failure shows a message and returns false before
        /// anything is written. Email is required only when my-account settings are off. The master
        /// password is required under the same condition, unless the data source disables shared
        /// passwords. The passphrase is required unless it is prompted for.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, this.txtEmail);
                return false;
            }

            if (!this.chkUseMyAccountSettings.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword && string.IsNullOrEmpty(this.txtMasterPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtMasterPassword);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassphrase.Password) && !this.chkPromptPassphrase.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePassphraseIsRequired, this.txtPassphrase);
                return false;
            }

            // An entry must be chosen unless the password list is prompted; this fails only when
            // both ids and all four info values are empty, so any single filled value lets the
            // save continue.
            if (string.IsNullOrEmpty(this.id) && string.IsNullOrEmpty(this.clientId) && string.IsNullOrEmpty(this.ClientName) && string.IsNullOrEmpty(this.Description) && string.IsNullOrEmpty(this.Username) && !this.chkPromptList.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.APasswordMustBeSelected);
                return false;
            }

            // With no active host mode the save fails without showing a message.
            if (!this.cbHost.GetActiveIter(out var iter))
            {
                return false;
            }

            var hostMode = (PassPortalHostMode)this.storeHost.GetValue(iter, COMBO_BOX_COLUMN_VALUE);

            switch (hostMode)
            {
                case PassPortalHostMode.Standard:

                    if (string.IsNullOrEmpty(this.cbEndpoint.Entry.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return false;
                    }

                    break;

                case PassPortalHostMode.Custom:

                    if (string.IsNullOrEmpty(this.txtUrl.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return false;
                    }
                    
                    if(!this.txtUrl.Text.ToLowerInvariant().StartsWith("http://") && !this.txtUrl.Text.ToLowerInvariant().StartsWith("https://"))
                    {
                        if(!UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue))
                        { 
                            return false;
                        }
                    }

                    break;
            }


            // The DisableMyAccountSettings policy overrides the checkbox, so the stored flag is
            // false whenever the policy is on, even if the box was checked.
            connectionToSave.Credentials.PassPortalUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // Fields made insensitive by SetControlStates are stored as empty strings. For
            // example, with my-account settings active the email and master password are cleared
            // instead of kept.
            connectionToSave.Credentials.PassPortalUsername = this.txtEmail.Sensitive ? this.txtEmail.Text : string.Empty;
            connectionToSave.Credentials.PassPortalPassword = this.txtMasterPassword.Sensitive ? this.txtMasterPassword.Password : string.Empty;
            connectionToSave.Credentials.PassPortalPromptForOrganizationPassphrase = this.chkPromptPassphrase.Active;
            connectionToSave.Credentials.PassPortalOrganizationPassphrase = this.txtPassphrase.Sensitive ? this.txtPassphrase.Password : string.Empty;

            connectionToSave.Credentials.PassPortalHostMode = hostMode;

            // Only the field for the active mode is kept and the other is cleared, so a saved
            // connection holds either an endpoint or a URL, never both.
            switch (hostMode)
            {
                case PassPortalHostMode.Standard:
                    connectionToSave.Credentials.PassPortalEndPoint = this.cbEndpoint.Entry.Text;
                    connectionToSave.Credentials.PassPortalUrl = string.Empty;
                    break;

                case PassPortalHostMode.Custom:
                    connectionToSave.Credentials.PassPortalEndPoint = string.Empty;
                    connectionToSave.Credentials.PassPortalUrl = this.txtUrl.Text;
                    break;
            }

            connectionToSave.Credentials.PassPortalPromptWithPasswordList = this.chkPromptList.Active;
            // When prompting with the list, the chosen entry is dropped: both ids become -1 and
            // the four texts become empty. Otherwise an id that does not parse as an int also
            // becomes -1; for example, "42" stores 42 and "" stores -1.
            connectionToSave.Credentials.PassPortalPasswordClientID = !connectionToSave.Credentials.PassPortalPromptWithPasswordList && int.TryParse(this.clientId, out var clientID) ? clientID : -1;
            connectionToSave.Credentials.PassPortalPasswordID = !connectionToSave.Credentials.PassPortalPromptWithPasswordList && int.TryParse(this.id, out var passwordID) ? passwordID : -1;
            connectionToSave.Credentials.PassPortalPasswordDescription = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.Description : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordClientName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.ClientName : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordUserName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.Username : string.Empty;
            connectionToSave.Credentials.PassPortalPasswordCredentialName = !connectionToSave.Credentials.PassPortalPromptWithPasswordList ? this.CredentialType : string.Empty;

            return true;
        }

        private void LoadSettings()
        {
            // Selects the stored host mode in the combo; the remaining lines only copy stored
            // values into entries, checkboxes and info rows.
            cbHost.PopulateLocalized<PassPortalHostMode>(value => value == Connection.Credentials.PassPortalHostMode);

            // Applies the same policy override as the save, so the box shows unchecked while the
            // policy disables my-account settings.
            this.chkUseMyAccountSettings.Active = Connection.Credentials.PassPortalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.cbEndpoint.Entry.Text = Connection.Credentials.PassPortalEndPoint;
            this.txtUrl.Text = Connection.Credentials.PassPortalUrl;
            this.txtEmail.Text = Connection.Credentials.PassPortalUsername;
            this.txtMasterPassword.Password = Connection.Credentials.PassPortalPassword;
            this.txtPassphrase.Password = Connection.Credentials.PassPortalOrganizationPassphrase;
            this.chkPromptPassphrase.Active = Connection.Credentials.PassPortalPromptForOrganizationPassphrase;
            this.chkPromptList.Active = Connection.Credentials.PassPortalPromptWithPasswordList;
            // A negative stored id means no selection and becomes an empty string; for example, -1
            // gives "" and 7 gives "7".
            this.id = Connection.Credentials.PassPortalPasswordID >= 0 ? Connection.Credentials.PassPortalPasswordID.ToString() : string.Empty;
            this.clientId = Connection.Credentials.PassPortalPasswordClientID >= 0 ? Connection.Credentials.PassPortalPasswordClientID.ToString() : string.Empty;
            this.ClientName = Connection.Credentials.PassPortalPasswordClientName;
            this.CredentialType = Connection.Credentials.PassPortalPasswordCredentialName;
            this.Username = Connection.Credentials.PassPortalPasswordUserName;
            this.Description = Connection.Credentials.PassPortalPasswordDescription;
        }

        /// <summary>
        /// Returns without changing anything when no host mode is active. Otherwise the widgets in
        /// sgEndPoint are visible only for Standard and those in sgUrl only for Custom. The
        /// sensitivity set here also decides what SaveInConnection keeps, because insensitive
        /// fields are saved as empty.
        /// </summary>
        private void SetControlStates()
        {
            if (!this.cbHost.GetActiveIter(out var iter))
            {
                return;
            }

            var hostMode = (PassPortalHostMode)this.storeHost.GetValue(iter, COMBO_BOX_COLUMN_VALUE);

            this.sgEndPoint.Widgets.ForEach(widget => { widget.Visible = hostMode == PassPortalHostMode.Standard; });
            this.sgUrl.Widgets.ForEach(widget => { widget.Visible = hostMode == PassPortalHostMode.Custom; });
            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtEmail.Sensitive = !this.chkUseMyAccountSettings.Active;

            // The master password and its visibility button are disabled with my-account settings,
            // and also when the data source disables shared passwords.
            this.butPasswordVisibility.Sensitive = txtMasterPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

            // Checking a prompt box disables the widgets in its size group, since that value is
            // then asked for later instead of stored.
            this.sgPromptList.Widgets.ForEach(widget => { widget.Sensitive = !this.chkPromptList.Active; });
            this.sgPromptPassphrase.Widgets.ForEach(widget => { widget.Sensitive = !this.chkPromptPassphrase.Active; });
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Applies the same host checks as SaveInConnection, but any failure just returns without
        /// opening the picker.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            if (!this.cbHost.GetActiveIter(out var hostIter))
            {
                return;
            }

            var hostMode = (PassPortalHostMode)this.storeHost.GetValue(hostIter, COMBO_BOX_COLUMN_VALUE);

            switch (hostMode)
            {
                case PassPortalHostMode.Standard:

                    if (string.IsNullOrEmpty(this.cbEndpoint.Entry.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheEndpointIsRequired);
                        return;
                    }
                    break;

                case PassPortalHostMode.Custom:

                    if (string.IsNullOrEmpty(this.txtUrl.Text))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                        return;
                    }

                    if (!this.txtUrl.Text.ToLowerInvariant().StartsWith("http://") && !this.txtUrl.Text.ToLowerInvariant().StartsWith("https://"))
                    {
                        if (!UIManager.ShowYesNoQuestionMessage(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue))
                        {
                            return;
                        }
                    }
                    
                    break;
            }

            string passphrase;

            // When the passphrase is prompted, it is asked for now; a cancelled or empty answer
            // stops before the selection dialog opens.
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

            // Uses the current, unsaved widget values instead of the connection's stored
            // credentials; the email and master password are passed even when their fields are
            // disabled.
            var result = UIService.ShowSelectPassPortalEntry(this.Url, this.txtEmail.Text, txtMasterPassword.Password, passphrase, string.Empty, null);

            // Cancelling keeps the previous selection; otherwise the ids and the four info rows
            // are replaced, and they reach the connection only through SaveInConnection.
            if (result.Canceled)
            {
                return;
            }

            this.id = result.ID;
            this.clientId = result.ClientID;
            this.ClientName = result.ClientName;
            this.Description = result.Description;
            this.Username = result.Username;
            this.CredentialType = result.CredentialName;
        }

        /// <summary>
        /// Each of these handlers only recomputes visibility and sensitivity through
        /// SetControlStates.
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

        #endregion
    }
}
