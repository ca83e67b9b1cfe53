/*
 * A GTK settings view that edits a connection's PAM credential settings: the server, the user name
 * or the my-account settings, and either one privileged account or prompting with a list at
 * connect time. The constructor copies the connection's credential values into the widgets through
 * LoadSettings. SaveInConnection validates and writes them back. The browse handler builds a
 * temporary data source from the server and user name, opens a selection prompt and replaces the
 * stored account id and the shown name. The account id lives only in a field, never in a widget,
 * so only LoadSettings and a successful browse change it.
 */
using Client.ConnectionEditors.ConnectionEditorBase;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views.Connections.CredentialSettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(BRAROVANPamCredentialResolverConnectionTypeDescriptor))]
    public class BRAROVANPamCredentialSettingsView : BaseConnectionSettingsView
    {
        #region UI

        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowseAccount;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        #endregion
        /// <summary>
        /// The id saved as DpsPamCredentialID; txtAccount shows only the name. It is loaded from
        /// the connection and replaced only by a successful browse.
        /// </summary>
        private string selectedPrivilegedAccountId;

        public BRAROVANPamCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            // The check uses the id field, not the text box, so typing a name without browsing
            // does not satisfy it. It is skipped entirely in prompt-with-list mode.
            if (!this.chkAlwaysPromptWithList.Active && string.IsNullOrEmpty(this.selectedPrivilegedAccountId))
            {
                UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                return false;
            }

            connectionToSave.Credentials.DPSServer = this.txtServer.Text;
            // The policy overrides the checkbox: when DisableMyAccountSettings is set, the saved
            // flag is false even if the box was ticked.
            connectionToSave.Credentials.DPSPamUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // The user name is blanked when either my-account settings or Windows authentication
            // applies; the Windows flag is read from connectionToSave, since this view has no
            // widget for it.
            connectionToSave.Credentials.DPSUsername = connectionToSave.Credentials.DPSPamUseMyAccountSettings || connectionToSave.Credentials.DPSUseWindowsAuthentication ? string.Empty : this.txtUsername.Text;
            // The id and name are written whether or not the prompt-with-list box is active.
            connectionToSave.Credentials.DpsPamCredentialID = this.selectedPrivilegedAccountId;
            connectionToSave.Credentials.DPSPamAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
            connectionToSave.Credentials.DpsPamCredentialName = this.txtAccount.Text;

            return true;
        }

        private void LoadSettings()
        {
            this.txtServer.Text = this.Connection.Credentials.DPSServer;
            this.txtUsername.Text = this.Connection.Credentials.DPSUsername;
            this.selectedPrivilegedAccountId = this.Connection.Credentials.DpsPamCredentialID;
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.DPSPamAlwaysPromptWithList;
            // The same policy mask as in SaveInConnection, so a disabled policy shows the box
            // unticked on load.
            this.chkUseMyAccountSettings.Active = this.Connection.Credentials.DPSPamUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtAccount.Text = this.Connection.Credentials.DpsPamCredentialName;
        }

        #region Event Handler

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            // In prompt-with-list mode there is no single account to pick, so the handler returns
            // without a message.
            if (this.chkAlwaysPromptWithList.Active)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return;
            }

            // Built only for this browse and never saved; the server comes from the unsaved text
            // field.
            RDMSConnectionDataSource dataSource = new RDMSConnectionDataSource()
            {
                Server = this.txtServer.Text,
                IsDynamicInstance = true,
            };

            string userName;
            if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.DPSPamSaveLocation, Engine);
                // The my-account dialog opens only when the stored settings have no user name and
                // Windows authentication is off. If the user dismisses it (false), the browse
                // stops.
                if (string.IsNullOrEmpty(userSettings.DPSPamUsername) && !userSettings.DPSPamUseWindowsAuthentication && !Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.DPSPam, Engine))
                {
                    return;
                }

                // The settings are read again so changes made in the dialog are reflected here.
                userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.DPSPamSaveLocation, Engine);
                userName = userSettings.DPSPamUsername;
            }
            else
            {
                // Uses the typed, unsaved user name rather than the connection's stored value.
                userName = this.txtUsername.Text;
            }

            dataSource.UserName = userName;

            try
            {
                (string Id, string Name, string Path) = PAMManager.SelectPAMCredentialFromPrompt(dataSource, true);

                // An empty id means nothing was picked, so the current id and name are left as
                // they were.
                if (string.IsNullOrEmpty(Id))
                {
                    return;
                }

                this.selectedPrivilegedAccountId = Id;
                this.txtAccount.Text = Name;
            }
            catch (Exception ex)
            {
                // A user cancellation anywhere in the prompt ends the browse quietly; any other
                // error is logged and shown together with its message.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }

                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage($"{MsgResources.UnableToConnectToDaldevelPasswordServer}\n\n{ex.Message}");
            }
        }

        private void OnAlwaysPromptWithListToggle(object sender, EventArgs args)
        {
            // Both the account field and its browse button are locked while prompting with a list.
            this.txtAccount.Sensitive = this.butBrowseAccount.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        private void OnUseToggle(object sender, EventArgs args)
        {
            // The typed user name is ignored on save when my-account settings apply, so the field
            // is disabled to match.
            this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
        }

        #endregion Event Handler
    }
}
