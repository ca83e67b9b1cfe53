/*
 * Edits the credential settings that tell a connection which user account and vault entry to read
 * its credentials from. The constructor loads the stored values into the controls;
 * SaveInConnection validates them and writes them back, clearing fields that a checked option
 * makes irrelevant. Browse first signs in to the server when no client exists for the current
 * server and username, then opens an entry picker whose choice fills the entry name and entryID.
 * entryID carries the chosen entry's identifier between loading, browsing and saving. Control
 * sensitivity and visibility follow the two check boxes, a policy and whether the machine is a
 * development computer.
 */
using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

// ReSharper disable InconsistentNaming

#pragma warning disable 649

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Ties this view to the credential resolver connection type descriptor it edits.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelHubPersonalCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubPersonalCredentialSettings : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtEntry;
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly Label lblServer;

        /// <summary>
        /// Identifier of the selected entry; Guid.Empty when the stored text doesn't parse, because
        /// TryParse sets the out value to its default on failure.
        /// </summary>
        private Guid entryID;

        public DaldevelHubPersonalCredentialSettings(Connection connection, ConnectionEditMode connectionEditMode) : this(connection, connectionEditMode, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/DaldevelHubPersonalCredentialSettingsView.cs"))
        {
            
        }

        private DaldevelHubPersonalCredentialSettings(Connection connection, ConnectionEditMode connectionEditMode, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            Connection = connection;
            ConnectionEditMode = connectionEditMode;
            LoadDataInControls();
            SetControlStates();
        }

        /// <summary>
        /// The effective username: the account-wide setting when the check box is on, otherwise the
        /// typed text, untrimmed.
        /// </summary>
        private string Username => chkUseMyAccountSettings.Active ? DataSourceManager.UserSettings.HubPersonalUsername : txtUsername.Text;

        /// <summary>
        /// Returns false without touching the connection when validation fails, so nothing is
        /// partly saved.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSaveFromControls())
            {
                return false;
            }
            
            // The policy overrides the check box, so the flag is stored false whenever the policy
            // disables account settings.
            connectionToSave.Credentials.DaldevelHubPersonalUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // Trimmed here; stored empty when account settings supply the username.
            connectionToSave.Credentials.DaldevelHubPersonalUsername = chkUseMyAccountSettings.Active ? string.Empty : txtUsername.Text.Trim();
            connectionToSave.Credentials.DaldevelHubPersonalEntryName = chkAlwaysPromptWithList.Active ? string.Empty : txtEntry.Text;
            // Name and ID are both cleared when the user is always prompted, so a later save keeps
            // no stale entry.
            connectionToSave.Credentials.DaldevelHubPersonalEntryID = chkAlwaysPromptWithList.Active ? string.Empty : entryID.ToString();
            connectionToSave.Credentials.DaldevelHubPersonalAlwaysPromptWithList = chkAlwaysPromptWithList.Active;
            // Saved as typed even when the server fields are hidden.
            connectionToSave.Credentials.DaldevelHubPersonalServer = txtServer.Text;
            return true;
        }

        private bool CanSaveFromControls()
        {
            // Template and default-settings modes skip every check, so incomplete values can be
            // stored there.
            if (IsTemplateOrDefaultSettingsMode)
            {
                return true;
            }
            
            // A username of only spaces counts as empty, since it would be saved as an empty
            // string after Trim.
            if (string.IsNullOrWhiteSpace(txtUsername.Text) && !chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                return false;
            }

            // An entry is required only when the user isn't prompted with a list at connection
            // time.
            if (!chkAlwaysPromptWithList.Active && string.IsNullOrEmpty(txtEntry.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.EntryIsRequired, txtEntry);
                return false;
            }

            return true;
        }

        private void SetControlStates()
        {
            // The check box is hidden under the policy; LoadDataInControls also forces it off, so
            // the username entry stays editable.
            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            txtUsername.Sensitive = !chkUseMyAccountSettings.Active;
            butBrowse.Sensitive = txtEntry.Sensitive = !chkAlwaysPromptWithList.Active;
            // Server fields appear only on development computers.
            lblServer.Visible = txtServer.Visible = SystemService.IsDevelopmentComputer;
        }

        private void LoadDataInControls()
        {
            chkUseMyAccountSettings.Active = Connection.Credentials.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            txtUsername.Text = Connection.Credentials.DaldevelHubPersonalUsername;
            txtEntry.Text = Connection.Credentials.DaldevelHubPersonalEntryName;
            Guid.TryParse(Connection.Credentials.DaldevelHubPersonalEntryID, out entryID);
            chkAlwaysPromptWithList.Active = Connection.Credentials.DaldevelHubPersonalAlwaysPromptWithList;
            txtServer.Text = Connection.Credentials.DaldevelHubPersonalServer;
        }

        private void LucidLogin(string server)
        {
            try
            {
                // A web login is started only when no client exists yet for this server and
                // username.
                if (DaldevelHubPersonalCredentialManager.GetHubPersonalClient(server, Username) == null)
                {
                    var hubPersonalWebAuthentication = new HubPersonalCredentialWebAuthentication(Username, server);
                    hubPersonalWebAuthentication.Login();
                }
            }
            catch (Exception e)
            {
                // A user cancel ends the login quietly; any other error is shown with its message.
                if(!(e is UserCancelConnectionException))
                {
                    UIService.ShowErrorMessage(e.Message, false);
                }
            }
            
        }
        
        private void OnButBrowseClicked(object sender, EventArgs args)
        {
            // An empty server field falls back to the fixed default address; the same value is
            // used for login and for the picker.
            var server = string.IsNullOrEmpty(txtServer.Text) ? "https://hub-server.example" : txtServer.Text;
            // Login failures are shown but don't stop the picker from opening.
            LucidLogin(server);

            var selectDaldevelHubEntry = UIService.ShowSelectDaldevelHubEntry(server, Username, null, true);
            // On cancel the previous entry name and ID are kept.
            if (!selectDaldevelHubEntry.Canceled)
            {
                txtEntry.Text = selectDaldevelHubEntry.SelectedEntry.Name;
                entryID = selectDaldevelHubEntry.SelectedEntry.ID;
            }
        }

        private void OnCheckBoxToggled(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
