/*
 * Edits a connection's legacy personal-hub credential settings: a username or the My Account
 * option, a chosen entry or the always-prompt option, and an optional server. The constructor
 * loads the connection's values and then sets control states, since those states depend on the
 * checkboxes. The browse handler resolves a username, signs in to the hub and reads whether the
 * personal migration is complete. It then opens an entry picker, either for the migrated vault or
 * through the legacy client, and stores the entry's name and id for SaveInConnection to write
 * back.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(DaldevelHubPersonalLegacyCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubPersonalLegacyCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.ObjectAttribute] private readonly Entry            txtUsername;
        [Builder.ObjectAttribute] private readonly Entry            txtEntry;
        [Builder.ObjectAttribute] private readonly Entry            txtServer;
        [Builder.ObjectAttribute] private readonly CheckButton      chkUseMyAccountSettings;
        [Builder.ObjectAttribute] private readonly CheckButton      chkAlwaysPromptWithList;
        [Builder.ObjectAttribute] private readonly Button           butBrowse;
        [Builder.ObjectAttribute] private readonly Label            lblServer;

        /// <summary>
        /// Id of the chosen entry; stays Guid.Empty when the stored id does not parse, and is saved
        /// in string form unless always-prompt is on.
        /// </summary>
        private Guid entryID;
        #endregion

        public DaldevelHubPersonalLegacyCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/DaldevelHubPersonalLegacyCredentialSettingsView.cs")
        {
            this.LoadDataInControls();
            // Must follow loading, because the enabled states are computed from the checkbox
            // values just set.
            this.SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A validation failure shows its message against the offending widget and returns
            // false without touching the connection.
            if (!this.CanSaveFromControls())
            {
                return false;
            }

            connectionToSave.Credentials.DaldevelHubPersonalUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // With My Account checked the username is saved empty; otherwise it is trimmed. With
            // always-prompt checked, both entry name and id are saved empty.
            connectionToSave.Credentials.DaldevelHubPersonalUsername = this.chkUseMyAccountSettings.Active ? string.Empty : this.txtUsername.Text.Trim();
            connectionToSave.Credentials.DaldevelHubPersonalEntryName = this.chkAlwaysPromptWithList.Active ? string.Empty : this.txtEntry.Text;
            connectionToSave.Credentials.DaldevelHubPersonalEntryID = this.chkAlwaysPromptWithList.Active ? string.Empty : this.entryID.ToString();
            connectionToSave.Credentials.DaldevelHubPersonalAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
            connectionToSave.Credentials.DaldevelHubPersonalServer = this.txtServer.Text;
            return true;
        }

        private bool CanSaveFromControls()
        {
            // Template and default-settings modes skip all validation, so empty fields can be
            // saved there.
            if (this.IsTemplateOrDefaultSettingsMode)
                return true;

            // Whitespace-only usernames count as empty here, while the entry only has to be
            // non-empty.
            if (string.IsNullOrWhiteSpace(this.txtUsername.Text) && !this.chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                return false;
            }

            if (!this.chkAlwaysPromptWithList.Active && string.IsNullOrEmpty(this.txtEntry.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.EntryIsRequired, this.txtEntry);
                return false;
            }

            return true;
        }

        private void SetControlStates()
        {
            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
            // The chained assignment gives the browse button and the entry field the same
            // sensitivity.
            this.butBrowse.Sensitive = this.txtEntry.Sensitive = !this.chkAlwaysPromptWithList.Active;
            // Server label and field are shown only on a development computer; elsewhere the
            // stored server is still loaded and saved but cannot be seen or edited.
            this.lblServer.Visible = this.txtServer.Visible = SystemService.IsDevelopmentComputer;
        }

        private void LoadDataInControls()
        {
            this.chkUseMyAccountSettings.Active = this.Connection.Credentials.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtUsername.Text = this.Connection.Credentials.DaldevelHubPersonalUsername;
            this.txtEntry.Text = this.Connection.Credentials.DaldevelHubPersonalEntryName;
            // TryParse writes Guid.Empty to entryID on failure, so an empty or malformed stored id
            // yields an empty id.
            Guid.TryParse(this.Connection.Credentials.DaldevelHubPersonalEntryID, out this.entryID);
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.DaldevelHubPersonalAlwaysPromptWithList;
            this.txtServer.Text = this.Connection.Credentials.DaldevelHubPersonalServer;
        }

        /// <summary>
        /// Returns true at once when a legacy client already exists for the server and username;
        /// otherwise it runs a web login and returns its IsLogged state. Exceptions give false,
        /// with a message shown for all but user cancellation.
        /// </summary>
        private bool ConnectToHubWithLucid(string server, string username)
        {
            try
            {
                if (DaldevelHubPersonalLegacyCredentialManager.GetHubPersonalClient(server, username) == null)
                {
                    HubPersonalLegacyCredentialWebAuthentication hubPersonalAuthentication = new HubPersonalLegacyCredentialWebAuthentication(username, server);
                    hubPersonalAuthentication.Login();
                    if (!hubPersonalAuthentication.IsLogged)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex1)
            {
                if (!(ex1 is UserCancelConnectionException))
                    UIManager.ShowErrorMessage(ex1.Message);
            }

            return false;
        }

        private void ShowSelectEntryDialog(string server, string username, Daldevel.Hub.Clients.Vault userVault)
        {
            var result = UIService.ShowSelectDaldevelHubEntry(server, username, userVault, true, userVault != null, false);
            // When the dialog is canceled or returns no entry, the entry field and entryID keep
            // their previous values.
            if (result.Canceled)
            {
                return;
            }

            if (result.SelectedEntry != null)
            {
                this.txtEntry.Text = result.SelectedEntry?.Name;
                this.entryID = result.SelectedEntry.ID;
            }
        }

        #region Events

        /// <summary>
        /// Resolves the username from My Account settings or the text field. It then tries the
        /// current hub and falls back to the legacy protocol when migration is not reported
        /// complete.
        /// </summary>
        private void OnButBrowseClicked(object sender, EventArgs args)
        {
            string username;
            if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userAccountSettingsToUse = MyAccountSettingsManager.GetUserSettings(
                    this.Engine.Context.UserSettings.HubPersonalSaveLocation, this.Engine);
                // The My Account dialog opens only when no username is stored, and canceling it
                // stops the browse.
                if (string.IsNullOrEmpty(userAccountSettingsToUse.HubPersonalUsername) && !UIService.ShowMyAccountSettings(Daldevel.RemoteDesktopManager.MyAccountSettingsType.HubPersonalLegacy, this.Engine))
                {
                    return;
                }

                // The settings are read again, so a username entered in the dialog is used.
                userAccountSettingsToUse = MyAccountSettingsManager.GetUserSettings(
                    this.Engine.Context.UserSettings.HubPersonalSaveLocation, this.Engine);
                username = userAccountSettingsToUse.HubPersonalUsername;
            }
            else
            {
                username = txtUsername.Text;
            }
            
            if (string.IsNullOrEmpty(username))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            try
            {
                const string productionServer = "https://hub-server.daldevel.com";
                // An empty server field uses the default personal-hub server.
                string server = string.IsNullOrEmpty(this.txtServer.Text) ? HubConnectionDataSource.HubPersonalServer : this.txtServer.Text;

                bool retry = false;

                // Each pass builds its own authentication, HTTP client and hub client; the using
                // declaration disposes the HTTP client at the end of every pass.
                do
                {
                    bool isMigrationComplete = false;

                    HubCredentialWebAuthentication hubCredentialWebAuthentication = new HubCredentialWebAuthentication(server, username);

                    using var httpClient = new System.Net.Http.HttpClient(new HubClientCredentialDelegate(hubCredentialWebAuthentication));

                    Daldevel.Hub.Clients.HubClient hubClient = new Daldevel.Hub.Clients.HubClient(hubCredentialWebAuthentication.Host, httpClient);

                    bool checkServerConfiguration = true;

                    try
                    {
                        Daldevel.Hub.Clients.ServerConfiguration serverConfiguration = hubClient.GetServerConfiguration();
                        hubCredentialWebAuthentication.Login(serverConfiguration, true);
                    }
                    catch (Daldevel.Hub.Clients.ApiException ex1) //Ping disabled, unauthorize
                    {
                        LogManager.LogDebug(ex1, false, true);

                        // A 403 whose body parses as HubPersonalLegacyDisabled skips the login and
                        // settings checks, so isMigrationComplete stays false and the legacy path
                        // runs. Any other API error leaves the checks on, and the method returns
                        // unless login succeeded.
                        if (ex1.StatusCode == 403 && Enum.TryParse(ex1.Response, true, out Daldevel.Hub.Clients.ForbidResultReason result) && result == Daldevel.Hub.Clients.ForbidResultReason.HubPersonalLegacyDisabled)
                        {
                            checkServerConfiguration = false;
                        }
                    }

                    if (checkServerConfiguration && !hubCredentialWebAuthentication.IsLogged)
                    {
                        return;
                    }

                    if (checkServerConfiguration)
                    {
                        try
                        {
                            // A failure reading system settings is only logged and counts as
                            // migration not complete.
                            isMigrationComplete = hubClient.GetSystemSettings().HubPersonalMigrationComplete;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebug(e, false, true);
                        }
                    }

                    if (isMigrationComplete)
                    {
                        // The vault looked up is the one whose id equals the user id from the hub
                        // auth information.
                        Guid vaultId = DaldevelHubCredentialManager.GetHubAuthInformation(server, username).UserId;
                        Daldevel.Hub.Clients.Vault vault = DaldevelHubCredentialManager.GetVault(server, username, vaultId);
                        if (vault != null)
                        {
                            this.ShowSelectEntryDialog(server, username, vault);
                        }
                        else
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                        }

                        return;
                    }
                    else //Open new protocol
                    {
                        UIManager.ShowWarningMessage(MsgResources.ANewVersionOfHubPersonalIsAvailablePleaseVisitWebsiteToUpdate);
                        // The legacy path targets the fixed production server, with its domain
                        // suffix swapped when CloudManager.IsStaging is true, whatever the server
                        // field holds.
                        server = CloudManager.IsStaging ? productionServer.Replace(".com", ".xyz") : productionServer;

                        if (!this.ConnectToHubWithLucid(server, username))
                            return;

                        // If login succeeded but no legacy client exists, the loop runs once more,
                        // now starting from the production server. A second miss shows an error
                        // and stops, so there are at most two passes.
                        if (DaldevelHubPersonalLegacyCredentialManager.GetHubPersonalClient(server, username) == null)
                        {
                            if (!retry)
                            {
                                retry = true;
                            }
                            else
                            {
                                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                                return;
                            }
                        }
                        else
                        {
                            this.ShowSelectEntryDialog(server, username, null);
                            return;
                        }
                    }
                    
                }
                while (retry);
            }
            catch (Exception e)
            {
                // Errors escaping the loop are always logged; only user cancellations skip the
                // message.
                LogManager.LogDebug(e, false, true);
                if (!(e is UserCancelConnectionException))
                    UIManager.ShowErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Shared toggle handler for both checkboxes, refreshing the control states.
        /// </summary>
        private void OnCheckBoxToggled(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion

    }
}
