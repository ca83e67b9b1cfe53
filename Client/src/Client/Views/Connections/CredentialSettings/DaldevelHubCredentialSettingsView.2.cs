/*
 * Edits a connection's Hub credential settings: a server, a vault, and either one entry or a list
 * shown at connect time. LoadSettings copies the stored values into the widgets and the two Guid
 * fields, and SaveInConnection validates them and writes them back. Both browse buttons follow one
 * path: InitialiseBrowse picks the username, ConnectToHubWithLucid makes sure a Hub client exists
 * (logging in through the web if none does), and a selection dialog then fills in the vault or
 * entry with its ID. The refresh button instead gets a bearer token, fetches the user's Hub server
 * URLs and refills the host combo. SetControlStates must run again after any change so the buttons
 * match the host, vault and checkbox state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Client.Windows.Select;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Editor page for a connection whose credentials resolve from a Daldevel Hub entry: a
    /// server, a vault, and an entry or a connect-time list.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelHubCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes in the host store: column 0 holds the server URL that Host reads, and
        /// column 1 holds the service object that RefreshHosts appends.
        /// </summary>
        const int COLUMN_HOST_NAME = 0;
        const int COLUMN_HOST_OBJECT = 1;

        const string USE_PASSWORD_PERMISSION = "!UsePwd";

        [Builder.Object] private readonly Button butBrowseEntry;
        [Builder.Object] private readonly Button butBrowseVault;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly ComboBox cbHost;
        [Builder.Object] private readonly Entry txtEntryName;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtVaultName;
        [Builder.Object] private readonly ListStore storeHosts;
        [Builder.Object] private readonly SizeGroup sgAlwaysPromptList;
        [Builder.Object] private readonly SizeGroup sgUseMyAccountSettings;

        /// <summary>
        /// IDs of the chosen entry and vault. They stay Guid.Empty when the stored text does not
        /// parse, and they change only in LoadSettings or a browse dialog, so typing in the name
        /// boxes does not update them.
        /// </summary>
        private Guid entryID;
        private Guid repositoryID;

        public DaldevelHubCredentialSettingsView(Daldevel.RemoteDesktopManager.Business.Connection connection,
            ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// Yields the text in column 0 of the active combo row, or null when no row is active, for
        /// example after the host store is cleared and refilled with nothing.
        /// </summary>
        private string Host { get => cbHost.GetActiveIter(out TreeIter iter) ? cbHost.Model.GetValue(iter, COLUMN_HOST_NAME) as string : null; }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, focusing that widget:
        /// username (skipped when account settings are used), host, vault, then entry (skipped when
        /// a list is shown at connect time).
        /// </summary>
        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(txtUsername.Text) && !chkUseMyAccountSettings.Active)
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                txtUsername.HasFocus = true;
                return false;
            }
            if (string.IsNullOrEmpty(Host))
            {
                UIManager.ShowValidationMessage(MsgResources.TheHostIsRequired);
                cbHost.HasFocus = true;
                return false;
            }
            if (string.IsNullOrEmpty(txtVaultName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheRepositoryIsRequired);
                txtVaultName.HasFocus = true;
                return false;
            }
            if (!chkPromptList.Active && string.IsNullOrEmpty(txtEntryName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.EntryIsRequired);
                txtEntryName.HasFocus = true;
                return false;
            }

            // Prompt-list mode stores an empty entry name and ID, and account-settings mode stores
            // an empty username. The account flag is stored false whenever policy disables account
            // settings, even if the box is checked.
            connectionToSave.Credentials.DaldevelHubServer = Host;
            connectionToSave.Credentials.DaldevelHubVaultName = txtVaultName.Text;
            connectionToSave.Credentials.DaldevelHubVaultID = repositoryID.ToString();
            connectionToSave.Credentials.DaldevelHubEntryName = chkPromptList.Active ? string.Empty : txtEntryName.Text;
            connectionToSave.Credentials.DaldevelHubEntryID = chkPromptList.Active ? string.Empty : entryID.ToString();
            connectionToSave.Credentials.DaldevelHubAlwaysPromptWithList = chkPromptList.Active;
            connectionToSave.Credentials.DaldevelHubUsername = chkUseMyAccountSettings.Active ? string.Empty : txtUsername.Text.Trim();
            connectionToSave.Credentials.DaldevelHubUseMyAccountSettings = chkUseMyAccountSettings.Active &&  ! PolicyManager.Policy.DisableMyAccountSettings;
            
            return true;
        }

        string InitialiseBrowse()
        {
            // Returns the stored Hub username when account settings are on and allowed, otherwise
            // the typed username; callers treat an empty result as a reason to stop.
            string username;

            if (chkUseMyAccountSettings.Active && ! PolicyManager.Policy.DisableMyAccountSettings)
            {
                // If no Hub username is stored, the account settings dialog is opened. An empty
                // result is returned when it is cancelled, which makes callers stop; a username
                // entered there is used right away.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.HubUsername) &&
                    !UIService.ShowMyAccountSettings(MyAccountSettingsType.Hub, this.Engine))
                {
                    return string.Empty;
                }
                username = DataSourceManager.UserSettings.HubUsername; 
            }
            else
            {
                username = txtUsername.Text;
            }

            return username; 
        }

        /// <summary>
        /// Picks an entry from the selected vault. When no Hub client exists after login, the
        /// method calls itself once with isRetry set; a second miss shows an error instead of
        /// repeating.
        /// </summary>
        void BrowseEntries(bool isRetry)
        {
            var username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
            {
                return;
            }
            
            if (!ConnectToHubWithLucid(username))
            {
                return;
            }

            HubClient hubClient = DaldevelHubCredentialManager.GetHubClient(Host, username);
            if (hubClient == null)
            {
                if (isRetry)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                    return;
                }
                BrowseEntries(true);
                return;
            }
            // An entry can only be browsed within a vault, so a blank vault name stops here,
            // before the vault is looked up by repositoryID.
            if(string.IsNullOrWhiteSpace(txtVaultName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheRepositoryIsRequired);
                return;
            }
            Vault hubVault = DaldevelHubCredentialManager.GetVault(Host, username, repositoryID);
            if (hubVault == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                return;
            }
            SelectDaldevelHubEntryWindow win = new SelectDaldevelHubEntryWindow(Host, username, hubVault, false, false);
            
            // The window is disposed on every path once the dialog has closed.
            if (win.Run() == (int)Gtk.ResponseType.Ok)
            {
                var entry = win.SelectedEntry;
                if (entry == null)
                {
                    win.Dispose();
                    return;
                }

                // The ID and the name are kept together so SaveInConnection can store both. An OK
                // with no selection leaves the previous entry as it was.
                entryID = entry.ID;
                txtEntryName.Text = entry.Name;
            }
            
            win.Dispose(); 
        }

        /// <summary>
        /// Lists the vaults the user may use and stores the one picked. Because the method is async
        /// void, OnBrowseVault regains control at the first await and its own SetControlStates call
        /// can run before the dialog does; the call at the end of this method sets the final state.
        /// </summary>
        async void BrowseRepositories(bool isRetry)
        {
            var username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
            {
                return;
            }

            if (!ConnectToHubWithLucid(username))
            {
                return;
            }

            HubClient hubClient = DaldevelHubCredentialManager.GetHubClient(Host, username);
            if (hubClient == null)
            {
                if (isRetry)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                    return;
                }
                BrowseRepositories( true);
                return;
            }

            Vault[] hubVaults = DaldevelHubCredentialManager.GetVaults(Host, username);
            if (hubVaults == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                return;
            }

            // The connected user's ID is needed to work out per-vault permissions; without it the
            // method returns with no message.
            var userId = LucidAuthentication.GetConnectedUserByUsername(username, Host?.Contains(".xyz") ?? false)?.UserId;
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            // Administrators see every vault. For everyone else, && binds tighter than ||, so a
            // vault is kept when a permission exists and allows viewing passwords, or when the
            // vault is personal whatever the permission. A shared vault with no permission for the
            // user or the user's groups is dropped.
            var user = await hubClient.GetCurrentUserAsync();
            if (!user.IsAdministrator)
            {
                hubVaults = hubVaults.Select(vault => new
                    {
                        vault,
                        vaultPermission = HubClientUtils.GetUserVaultPermission(userId, hubClient.GetGroups(), vault)
                    })
                    .Where(a => a.vaultPermission != null && a.vaultPermission.ViewPassword ||
                                a.vault.Type == VaultType.Personal)
                    .Select(a => a.vault).ToArray();
            }
            
            // An empty list after filtering ends the browse without a message.
            if (hubVaults.Length < 1)
            {
                return;
            }

            List<RepositoryEntity> repositoryEntries = new List<RepositoryEntity>();
            foreach (Vault vault in hubVaults)
            {
                // Selected marks the vault currently held in repositoryID so the dialog opens with
                // it chosen.
                var repoEntity = new RepositoryEntity
                {
                    ID = vault.Id,
                    Name = vault.Name,
                    Description = vault.Description,
                    Selected = vault.Id == repositoryID
                };
                repositoryEntries.Add(repoEntity);
            }
            
            ISelectRepositoryResult result = UIService.ShowSelectRepository(repositoryEntries);
            if (result.Canceled)
            {
                return;
            }

            // Switching to a different vault clears the entry name and ID, since the old entry
            // belongs to the previous vault; picking the same vault again keeps them.
            if (repositoryID != result.Repository.ID)
            {
                txtEntryName.Text = String.Empty;
                entryID = Guid.Empty;
            }
            txtVaultName.Text = result.Repository.Name;
            repositoryID = result.Repository.ID;
            SetControlStates();
        }

        /// <summary>
        /// Makes sure a Hub client exists for the host and username, logging in through the web
        /// when none is cached. The three buttons are disabled meanwhile, and the finally block
        /// re-enables them on every path, including the early return for a missing host.
        /// </summary>
        bool ConnectToHubWithLucid(string username)
        {
            try
            {
                butRefresh.Sensitive = false;
                butBrowseEntry.Sensitive = false;
                butBrowseVault.Sensitive = false;
                if (string.IsNullOrEmpty(Host))
                {
                    UIManager.ShowValidationMessage(MsgResources.TheHostIsRequired);
                    return false;
                }
                string host = Host;
                if (DaldevelHubCredentialManager.GetHubClient(host, username) == null)
                {
                    HubCredentialWebAuthentication webAuth = new HubCredentialWebAuthentication(host, username);
                    ServerConfiguration config;
                    // The server configuration is fetched with a short-lived HttpClient, which is
                    // disposed before Login runs, and the configuration is then passed to the
                    // login.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        config = new HubClient(webAuth.Host, httpClient).GetServerConfiguration();
                    }
                    webAuth.Login(config, false);
                    
                    // A login that leaves IsLogged false becomes a cancel exception. The catch
                    // below drops that exception without a message, so the method quietly returns
                    // false; any other exception shows its message.
                    if (!webAuth.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }

                    return true;
                }
                return true;
            }
            catch (Exception e)
            {
                if (!(e is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            }
            finally
            {
                butRefresh.Sensitive = true;
                butBrowseEntry.Sensitive = true;
                butBrowseVault.Sensitive = true;
            }
            return false;
        }

        /// <summary>
        /// Signs the user in and returns the bearer token. The staging flag is set whenever the
        /// configured URL lacks the fixed marker below. A null user yields null and a failure
        /// yields an empty string, and RefreshHosts stops on either.
        /// </summary>
        string GetAccessToken(string username, bool isRetry = false)
        {
            try
            {
                var ssoParams = new LucidAuthenticationParams
                {
                    DefaultUser = username,
                    UseStaging = ! OptionManager.Options.RDMOUrl.Contains("cloud.vendor.example")
                };
                var user = LucidAuthentication.Authenticate(ssoParams);
                
                return user?.BearerToken;
            }
            catch (Exception e)
            {
                if (!(e is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(e.Message);
                }
            }
            return string.Empty;
        }

        void LoadSettings()
        {
            // The saved server is appended as the only row and made active, so Host returns it
            // before any refresh has loaded the full list.
            TreeIter hostIter = ((ListStore)cbHost.Model).AppendValues(Connection.Credentials.DaldevelHubServer);
            cbHost.SetActiveIter(hostIter);
            txtVaultName.Text = Connection.Credentials.DaldevelHubVaultName;
            // TryParse leaves the Guid empty when the stored text is missing or malformed.
            Guid.TryParse(Connection.Credentials.DaldevelHubVaultID, out repositoryID);
            txtEntryName.Text = Connection.Credentials.DaldevelHubEntryName;
            Guid.TryParse(Connection.Credentials.DaldevelHubEntryID, out entryID);
            chkPromptList.Active = Connection.Credentials.DaldevelHubAlwaysPromptWithList;
            txtUsername.Text = Connection.Credentials.DaldevelHubUsername;
            // The box is forced off when policy disables account settings, which matches how
            // SaveInConnection stores the flag.
            chkUseMyAccountSettings.Active = Connection.Credentials.DaldevelHubUseMyAccountSettings && ! PolicyManager.Policy.DisableMyAccountSettings;
        }

        private void OnAlwaysPromptListToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowseEntry(object sender, EventArgs args)
        {
            BrowseEntries(false);

            SetControlStates();
        }

        private void OnBrowseVault(object sender, EventArgs args)
        {
            BrowseRepositories( false);

            SetControlStates();
        }

        private void OnHostChanged(object sender, EventArgs arg)
        {
            SetControlStates();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshHosts();
        }

        private void OnUseMyAccountToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Replaces the host list with the Hub URLs returned for the user and keeps the current
        /// host selected if it is still among them. An exception or a null list shows a message and
        /// leaves the old rows in place.
        /// </summary>
        private async void RefreshHosts()
        {
            string username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
            {
                return;
            }

            var accessToken = GetAccessToken(username);
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            }

            var (userServices, ex) = await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, username, accessToken);
            if (ex != null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return;
            }

            if (userServices == null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                return;
            }

            SetControlStates();
            // The current host is read before the store is cleared, because clearing drops the
            // active row and Host would then return null.
            string host = Host;
            
            storeHosts.Clear();
            TreeIter active = TreeIter.Zero;
            
            foreach (var entry in userServices)
            {
                // Each row stores the URL for Host and the whole service object in the second
                // column. The match ignores case, and when several rows match, the last one stays
                // active.
                var item = storeHosts.AppendValues(entry.Url, entry);
                if (entry.Url.Equals(host, StringComparison.OrdinalIgnoreCase))
                {
                    active = item;
                    cbHost.SetActiveIter(item);
                }
            }

            // With no match the first row is selected: if three URLs come back and none equals the
            // old host, the first of the three becomes the host. An empty list leaves no row
            // active.
            if (active.Equals(TreeIter.Zero) && storeHosts.GetIterFirst(out var first))
            {
                cbHost.SetActiveIter(first);
            }
        }

        private void OnTxtUsernameChanged(object sender, EventArgs args)
        {
            // Trimming here keeps spaces out of the name used for browsing and saving.
            txtUsername.Text = txtUsername.Text.Trim();
            SetControlStates();
        }

        /// <summary>
        /// Recomputes visibility and sensitivity from the checkboxes, host and vault name. Vault
        /// browsing needs a host. Entry browsing needs a host, a vault name and prompt-list mode
        /// off. The username box is locked while account settings are used.
        /// </summary>
        private void SetControlStates()
        {
            chkUseMyAccountSettings.Visible = ! PolicyManager.Policy.DisableMyAccountSettings;

            butBrowseVault.Sensitive = !string.IsNullOrEmpty(Host);
            txtEntryName.Sensitive = !chkPromptList.Active;
            butBrowseEntry.Sensitive = !chkPromptList.Active && !string.IsNullOrEmpty(txtVaultName.Text) && !string.IsNullOrEmpty(Host);
            txtUsername.Sensitive = !chkUseMyAccountSettings.Active;
            sgAlwaysPromptList.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
        }
    }
}
