/*
 * Edits the server URL, port, login, chosen credential and prompt option of a credential entry,
 * and stores them in Connection.Credentials. LoadSettings fills the widgets, ValidateSettings
 * checks them, and CommitIntoConnection copies them without any checks. Before the picker, refresh
 * or validate contact the server, the current input is committed into the view's own Connection,
 * because the picker and PleasantPasswordServerReader read their settings from a connection.
 * Validate works on a clone of that connection. The credential ID is held in a field, and only its
 * name is shown.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using PassMan.Client.ServiceModels;
using System;
using Client.Services;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PleasantPasswordServerCredentialResolverConnectionTypeDescriptor))]
    public partial class PleasantPasswordServerCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly CheckButton chkUseAccountSettingsUrl;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly SpinButton spinPort;
        [Builder.Object] private readonly CheckButton chkUseAccountSettings;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtCredential;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly SizeGroup sgAccountSettings;
        [Builder.Object] private readonly SizeGroup sgAccountSettingsUrl;
        [Builder.Object] private readonly SizeGroup sgCredential;
        /// <summary>
        /// Wraps the builder's raw entry together with the visibility button. TouchConnection is
        /// set to the edited connection.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Set by LoadSettings and OnBrowseCredential; full validation requires it unless the list
        /// is prompted.
        /// </summary>
        private string credentialID = string.Empty;
        
        public PleasantPasswordServerCredentialSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) 
            : base(engine, connection, connectionEditMode, CurrentPath)
        {
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butPasswordVisibility") as Gtk.Button)
            {
                TouchConnection = this.Connection,
            };
            
            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Returns true without validating or writing when the target connection uses another
            // credential type, so this view never blocks saving other types.
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.PleasantPasswordServer)
                return true;

            if (!this.ValidateSettings())
                return false;

            // With account settings for the host, the URL is blanked and the port reset to 10001
            // before committing.
            if (this.chkUseAccountSettingsUrl.Active)
            {
                this.txtUrl.Text = string.Empty;
                this.spinPort.Value = 10001;
            }
            
            // With account settings for the login, the user name and password are saved empty.
            if (this.chkUseAccountSettings.Active)
            {
                this.txtUsername.Text = string.Empty;
                this.txtPassword.Password = string.Empty;
            }

            this.CommitIntoConnection(connectionToSave);

            return true;
        }

        /// <summary>
        /// Performs no validation. It is used both for the final save and to push current input
        /// into this.Connection before server calls.
        /// </summary>
        private void CommitIntoConnection(Connection connectionToSave)
        {
            connectionToSave.Credentials.UseMyAccountSettingsForHost = chkUseAccountSettingsUrl.Active;
            connectionToSave.Credentials.PleasantPasswordServerWebUrl = txtUrl.Text;
            // The spin button's double is stored as decimal; LoadSettings converts it back.
            connectionToSave.Credentials.PleasantPasswordServerPort = (decimal)spinPort.Value;
            connectionToSave.Credentials.UseMyAccountSettings = chkUseAccountSettings.Active;
            connectionToSave.Credentials.PleasantPasswordServerUserName = txtUsername.Text;
            connectionToSave.Credentials.PleasantPasswordServerPassword = txtPassword.Password;
            connectionToSave.Credentials.PleasantPasswordServerCredentialID = this.credentialID;
            connectionToSave.Credentials.PleasantPasswordServerCredentialName = txtCredential.Text;
            connectionToSave.Credentials.PromptForCredential = chkPromptList.Active;
        }

        private void LoadSettings()
        {
            this.chkUseAccountSettingsUrl.Active = Connection.Credentials.UseMyAccountSettingsForHost;
            this.txtUrl.Text = Connection.Credentials.PleasantPasswordServerWebUrl;
            this.spinPort.Value = (double)Connection.Credentials.PleasantPasswordServerPort;
            this.chkUseAccountSettings.Active = Connection.Credentials.UseMyAccountSettings;
            this.txtUsername.Text = Connection.Credentials.PleasantPasswordServerUserName;
            this.txtPassword.Password = Connection.Credentials.PleasantPasswordServerPassword;
            this.credentialID = Connection.Credentials.PleasantPasswordServerCredentialID;
            this.txtCredential.Text = Connection.Credentials.PleasantPasswordServerCredentialName;
            this.chkPromptList.Active = Connection.Credentials.PromptForCredential;
        }

        /// <summary>
        /// Checks URL, user name, password, then credential, and the first failure shows its
        /// message. partial stops before the credential check. Example: account settings on, URL
        /// set, no credential, partial true: the call returns true.
        /// </summary>
        private bool ValidateSettings(bool partial = false)
        {
            if (!this.chkUseAccountSettingsUrl.Active && string.IsNullOrEmpty(this.txtUrl.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }
            
            if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            
            if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }
            
            if (partial)
                return true;
            
            if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.credentialID))
            {
                UIService.ShowErrorMessage(MsgResources.CredentialIsRequired);
                return false;
            }

            return true;
        }

        private void OnBrowseUrl(object sender, EventArgs args)
        {
            // Opens the URL text as typed, without validation and without adding the port.
            TrackingManager.OpenUrl(this.txtUrl.Text);
        }

        private void OnBrowseCredential(object sender, EventArgs args)
        {
            // Partial validation, because the credential is what the picker chooses.
            if (!ValidateSettings(true))
                return;
            
            // The picker is given this.Connection, so the current URL and login must be committed
            // into it first.
            this.CommitIntoConnection(this.Connection);

            var selectPleasantPasswordServerEntryForm = UIService.ShowSelectPleasantPasswordServerEntry(Engine, Connection);

            if (selectPleasantPasswordServerEntryForm.Canceled)
                return;

            this.txtCredential.Text = selectPleasantPasswordServerEntryForm.Name;
            this.credentialID = selectPleasantPasswordServerEntryForm.ID;
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            this.CommitIntoConnection(this.Connection);

            // After the commit, the reader gets the ID from this.Connection, which is the
            // credentialID just committed. A null result leaves the name unchanged.
            using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.Engine, this.Connection))
            {
                SCredential credential = reader.GetCredential(this.Connection.Credentials.PleasantPasswordServerCredentialID);

                if (credential == null)
                    return;
                
                this.txtCredential.Text = credential.Name;
            }
        }

        private void OnValidate(object sender, EventArgs args)
        {
            if (!this.ValidateSettings())
                return;

            this.CommitIntoConnection(this.Connection);
            // The reader runs against a clone of the committed connection.
            Connection clonedConn = this.Connection.Clone(false, false);

            using (var reader = new PleasantPasswordServerReader(this.Engine, clonedConn))
            {
                if (reader.Validate())
                {
                    // After a successful check, fields that rely on account settings are filled
                    // from the user's settings. ValidateSettings is then run again, and the
                    // success message appears only if it also passes.
                    if (this.chkUseAccountSettings.Active)
                    {
                        this.txtUsername.Text = DataSourceService.UserSettings.PleasantPasswordServerUserName;
                        this.txtPassword.Password = DataSourceService.UserSettings.PleasantPasswordServerPassword;
                    }
                    
                    if (this.chkUseAccountSettingsUrl.Active)
                    {
                        this.txtUrl.Text = DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                        this.spinPort.Value = (int)DataSourceService.UserSettings.PleasantPasswordServerPort;
                    }
                    
                    if (ValidateSettings())
                    {
                        UIService.ShowMessage(MsgResources.ValidationSuccessful);
                        return;
                    }
                }

                // Reached on a failed check or a failed second validation. The reader's last
                // error, if any, is shown after any validation message.
                if (reader.LastError != null)
                {
                    UIService.ShowErrorMessage(reader.LastError.Message);
                }
            }
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            // The password complexity used by the generator comes from the connection's security
            // settings; an empty response leaves the password unchanged.
            string response = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            if (!string.IsNullOrEmpty(response))
            {
                txtPassword.Password = response;
            }
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // Disables the credential widgets while the list is prompted, matching the credential
            // check that ValidateSettings skips in that case.
            this.sgCredential.Widgets.ForEach((Widget widget) =>
            {
                widget.Sensitive = !this.chkPromptList.Active;
            });
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            this.sgAccountSettings.Widgets.ForEach((Widget widget) =>
            {
                widget.Sensitive = !this.chkUseAccountSettings.Active;
            });
        }
        
        private void OnAccountSettingsUrlToggle(object sender, EventArgs args)
        {
            this.sgAccountSettingsUrl.Widgets.ForEach((Widget widget) =>
            {
                widget.Sensitive = !this.chkUseAccountSettingsUrl.Active;
            });
        }
    }
}
