/*
 * Edits a connection's hub credential resolver settings through a GTK form: a host, a username or
 * the user's own account settings, a vault, and either one entry or a prompt with a list. The
 * constructor loads the stored credentials into the widgets and then runs SetControlStates, which
 * the toggle, text-change and host-change handlers also call, so that enablement follows the
 * current input. Browsing for a vault or an entry first resolves a username and makes sure a hub
 * login exists. It then fetches the vaults or entries and writes the chosen name into the form,
 * keeping its ID in repositoryID or entryID. Refresh rebuilds the host list from URLs fetched with
 * a bearer token, and SaveInConnection validates the form before copying it into the credentials.
 */
using Client.Windows.Select;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using Gtk;
using Entry = Gtk.Entry;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Linq;
using System.Net.Http;
using Vault = Daldevel.Hub.Clients.Vault;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Registers this view as the editor used for the hub credential resolver descriptor type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelHubCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes of storeHosts: column 0 holds the URL string that Host reads, and column
        /// 1 holds the service object that RefreshHosts appends next to it.
        /// </summary>
        private const int COLUMN_HOST_NAME = 0;
        private const int COLUMN_HOST_OBJECT = 1;
        private const string USE_PASSWORD_PERMISSION = "!UsePwd";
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
        /// ID of the entry picked in the entry browser, kept beside the visible txtEntryName text.
        /// It stays Guid.Empty when the stored value does not parse, and it is saved only while
        /// prompt-with-list is off.
        /// </summary>
        private Guid entryID;
        /// <summary>
        /// ID of the vault picked in BrowseRepositories, kept beside the visible txtVaultName text.
        /// BrowseEntries looks the vault up by this ID, not by its name.
        /// </summary>
        private Guid repositoryID;

        public DaldevelHubCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode,
            """/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/DaldevelHubCredentialSettingsView.cs""")
        {
            // LoadSettings must run first, because SetControlStates bases its choices on the
            // loaded host, vault name and check boxes.
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// Returns the URL string in column 0 of the active combo row, or null when no row is
        /// active. RefreshHosts clears the store, so it reads this value before it clears.
        /// </summary>
        private string Host
        {
            get
            {
                if (!cbHost.GetActiveIter(out TreeIter iter))
                    return null;

                return cbHost.Model.GetValue(iter, COLUMN_HOST_NAME) as string;
            }
        }

        /// <summary>
        /// The checks run in this order: username (unless account settings are used), host, vault
        /// name, then entry (unless prompt-with-list is on). The first failure shows a message,
        /// focuses its field and returns false before any credential is written.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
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

            connectionToSave.Credentials.DaldevelHubServer = Host;
            connectionToSave.Credentials.DaldevelHubVaultName = txtVaultName.Text;
            connectionToSave.Credentials.DaldevelHubVaultID = repositoryID.ToString();
            // While prompt-with-list is on, the entry name and ID are stored empty, even if the
            // form still shows an earlier entry.
            connectionToSave.Credentials.DaldevelHubEntryName = chkPromptList.Active ? string.Empty : txtEntryName.Text;
            connectionToSave.Credentials.DaldevelHubEntryID = chkPromptList.Active ? string.Empty : entryID.ToString();
            connectionToSave.Credentials.DaldevelHubAlwaysPromptWithList = chkPromptList.Active;
            // When account settings are used the stored username is empty. Otherwise it is
            // trimmed; OnTxtUsernameChanged trims it as well.
            connectionToSave.Credentials.DaldevelHubUsername = chkUseMyAccountSettings.Active ? string.Empty : txtUsername.Text.Trim();
            // Stored as false whenever the policy disables account settings, even if the check box
            // is active.
            connectionToSave.Credentials.DaldevelHubUseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            return true;
        }

        /// <summary>
        /// Chooses the username that the browse and refresh actions use. With account settings
        /// active and allowed, a missing hub username opens the account settings dialog, and a
        /// false result from it returns empty. After that the stored HubUsername is returned, which
        /// may still be empty. Every caller stops on an empty result.
        /// </summary>
        private string InitialiseBrowse()
        {
            string username;
            if (chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.HubUsername) &&
                    !Kernel.UIService.ShowMyAccountSettings(Engine, MyAccountSettingsType.DaldevelHub))
                    return string.Empty;

                username = DataSourceManager.UserSettings.HubUsername;
            }
            else
            {
                username = txtUsername.Text;
            }

            return username;
        }

        /// <summary>
        /// Runs the username, login and client steps in turn. When no client comes back it repeats
        /// the whole sequence once with isRetry true, and only the second failure shows an error.
        /// The vault name must not be blank, but the vault itself is fetched by repositoryID.
        /// </summary>
        private void BrowseEntries(bool isRetry)
        {
            string username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
                return;

            if (!ConnectToHubWithLucid(username))
                return;

            HubClient hubClient = DaldevelHubCredentialManager.GetHubClient(Host, username);
            if (hubClient == null)
            {
                if (isRetry)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                }
                else
                {
                    BrowseEntries(true);
                }

                return;
            }

            if (string.IsNullOrWhiteSpace(txtVaultName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheRepositoryIsRequired);
                return;
            }

            Vault vault = DaldevelHubCredentialManager.GetVault(Host, username, repositoryID);

            if (vault == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                return;
            }

            // Once built, the window is disposed on every path: after a null selection, after OK,
            // and after any other response.
            SelectDaldevelHubEntryWindow window = new SelectDaldevelHubEntryWindow(Host, username, vault, false, false);

            if (window.Run() == (int)ResponseType.Ok)
            {
                Connection selectedEntry = window.SelectedEntry;

                if (selectedEntry == null)
                {
                    window.Dispose();
                    return;
                }

                // The ID is kept in entryID so that SaveInConnection can store it beside the name.
                entryID = selectedEntry.ID;
                txtEntryName.Text = selectedEntry.Name;
            }

            window.Dispose();
        }

        /// <summary>
        /// Same login and single-retry pattern as BrowseEntries. It is async void, so the rest runs
        /// after the await in GetCurrentUserAsync, and it calls SetControlStates itself at the end.
        /// </summary>
        private async void BrowseRepositories(bool isRetry)
        {
            string username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
                return;

            if (!ConnectToHubWithLucid(username))
                return;

            (HubClient hubClient, Version version) = DaldevelHubCredentialManager.GetHubClientWithVersion(Host, username);

            if (hubClient == null)
            {
                if (isRetry)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                }
                else
                {
                    BrowseRepositories(true);
                }

                return;
            }

            Vault[] hubVaults = DaldevelHubCredentialManager.GetVaults(Host, username, false);

            if (hubVaults == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                return;
            }

            // The connected user is looked up by username. The second argument is whether Host
            // contains the ".xyz" literal, and it is false when Host is null. With no user ID the
            // method returns without a message.
            string currentUserId = LucidAuthentication.GetConnectedUserByUsername(username, Host?.Contains(".xyz") ?? false)?.UserId;
            if (string.IsNullOrEmpty(currentUserId))
                return;

            User currentUser = await hubClient.GetCurrentUserAsync();

            // If the current user is not an administrator, we need to retrieve their permissions to see if they have rights to view vaults.
            if (!currentUser.IsAdministrator)
            {
                // Each vault is kept when the user's computed permission has ViewPassword set to
                // true, or when the vault is Personal. A null permission fails the property
                // pattern. GetGroups is called once for each vault inside the lambda.
                hubVaults = hubVaults
                    .Select(vault => (vault, vaultPermission: HubClientUtils.GetUserVaultPermission(currentUserId, HubClientUtils.GetGroups(hubClient, version), vault)))
                    .Where(a => a.vaultPermission is { ViewPassword: true } || a.vault.Type == HubVaultType.Personal)
                    .Select(a => a.vault)
                    .ToArray();
            }

            // When nothing is left after filtering, the method returns without showing the
            // selection dialog or a message.
            if (hubVaults.Length < 1)
                return;

            var repositoryObjects = new System.Collections.Generic.List<RepositoryEntity>();
            foreach (Vault vault in hubVaults)
            {
                var repository = new RepositoryEntity()
                {
                    ID = vault.Id,
                    Name = vault.Name,
                    Description = vault.Description,
                    Selected = vault.Id == repositoryID
                };

                repositoryObjects.Add(repository);
            }

            ISelectRepositoryResult repositorySelectResult = Kernel.UIService.ShowSelectRepository(repositoryObjects);

            if (repositorySelectResult.Canceled)
            {
                return;
            }

            // Choosing a different vault clears the entry name and ID, because the earlier entry
            // came from the old vault.
            if (repositoryID != repositorySelectResult.Repository.ID)
            {
                txtEntryName.Text = string.Empty;
                entryID = Guid.Empty;
            }

            txtVaultName.Text = repositorySelectResult.Repository.Name;
            repositoryID = repositorySelectResult.Repository.ID;
            SetControlStates();
        }

        /// <summary>
        /// Turns off the three buttons for the whole attempt and turns them back on in finally on
        /// every path, whatever SetControlStates had chosen. Returns false when Host is empty or an
        /// exception is caught. A UserCancelConnectionException is swallowed without a message, and
        /// any other exception shows its message. When a client is already available for the host
        /// and username, no login runs.
        /// </summary>
        private bool ConnectToHubWithLucid(string username)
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

                var host = Host;
                var hubClient = DaldevelHubCredentialManager.GetHubClient(host, username);
                if (hubClient is null)
                {
                    var webAuth = new HubCredentialWebAuthentication(host, username);
                    // This HttpClient serves only the server configuration request. The using
                    // declaration disposes it when the if block ends, after Login has run.
                    using var httpClient = new HttpClient();
                    var serverConfiguration = new HubClient(webAuth.Host, httpClient).GetServerConfiguration();

                    webAuth.Login(serverConfiguration, false);

                    // A web login that did not complete is turned into the cancel exception, so
                    // the catch below ends it silently with false.
                    if (!webAuth.IsLogged)
                        throw new UserCancelConnectionException();

                    return true;
                }

                return true;
            }
            catch (Exception exception)
            {
                if (exception is not UserCancelConnectionException)
                    UIManager.ShowErrorMessage(exception.Message);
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
        /// Returns the bearer token from LucidAuthentication, or null when Authenticate returns
        /// null. Any exception returns empty, and a user cancellation does so without a message.
        /// RefreshHosts stops on either null or empty.
        /// </summary>
        private string GetAccessToken(string username, bool isRetry = false)
        {
            try
            {
                LucidAuthenticationParams param = new LucidAuthenticationParams();
                param.DefaultUser = username;
                // Staging is used whenever the configured URL does not contain the literal shown.
                param.UseStaging = !OptionManager.Options.RDMOUrl.Contains("cloud.daldevel.net");

                return LucidAuthentication.Authenticate(param)?.BearerToken;

            }
            catch (Exception exception)
            {
                if (exception is not UserCancelConnectionException)
                    UIManager.ShowErrorMessage(exception.Message);

                return string.Empty;
            }
        }

        private void LoadSettings()
        {
            // Appends the stored server as a row and selects it, so Host returns it before any
            // refresh. Only column 0 is set; column 1 stays empty until RefreshHosts fills the
            // store.
            var treeIter = ((ListStore)cbHost.Model).AppendValues(Connection.Credentials.DaldevelHubServer);
            cbHost.SetActiveIter(treeIter);

            txtVaultName.Text = Connection.Credentials.DaldevelHubVaultName;
            // TryParse sets repositoryID to Guid.Empty when the stored text is missing or invalid.
            // entryID below is handled the same way.
            _ = Guid.TryParse(Connection.Credentials.DaldevelHubVaultID, out repositoryID);

            txtEntryName.Text = Connection.Credentials.DaldevelHubEntryName;
            _ = Guid.TryParse(Connection.Credentials.DaldevelHubEntryID, out entryID);

            chkPromptList.Active = Connection.Credentials.DaldevelHubAlwaysPromptWithList;
            txtUsername.Text = Connection.Credentials.DaldevelHubUsername;
            // Shown inactive whenever the policy disables account settings, matching what
            // SaveInConnection will store.
            chkUseMyAccountSettings.Active = Connection.Credentials.DaldevelHubUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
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
            BrowseRepositories(false);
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
        /// Runs the username, access token and hub URL steps in turn. A returned exception is
        /// logged and shown as FailedToGetHubUrls, and a null list shows the same message. The host
        /// list is then rebuilt, and the earlier host is re-selected when one URL matches it,
        /// ignoring case.
        /// </summary>
        private async void RefreshHosts()
        {
            string username = InitialiseBrowse();
            if (string.IsNullOrEmpty(username))
                return;

            string accessToken = GetAccessToken(username);
            if (string.IsNullOrEmpty(accessToken))
                return;

            (var services, Exception ex) = await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, username, accessToken);
            if (ex != null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return;
            }

            if (services is null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                return;
            }

            SetControlStates();
            // Captured before Clear, because clearing the store removes the active row and Host
            // would then return null.
            var previousHostValue = Host;

            storeHosts.Clear();
            // TreeIter.Zero marks that no URL has matched the earlier host yet.
            var previousHostIter = TreeIter.Zero;
            foreach (var service in services)
            {
                var iter = storeHosts.AppendValues(service.Url, service);
                // Example: an earlier host "Hub1" matches a service URL "hub1", so that row stays
                // selected.
                if (service.Url.Equals(previousHostValue, StringComparison.OrdinalIgnoreCase))
                {
                    previousHostIter = iter;
                    cbHost.SetActiveIter(iter);
                }
            }

            // With no match the first row is selected. When the service list is empty,
            // GetIterFirst fails and no row is active.
            if (previousHostIter.Equals(TreeIter.Zero) 
                && storeHosts.GetIterFirst(out TreeIter firstIter))
            {
                cbHost.SetActiveIter(firstIter);
            }
        }

        private void OnTxtUsernameChanged(object sender, EventArgs args)
        {
            // Trims the text while the user types, so leading and trailing spaces never stay in
            // the field.
            txtUsername.Text = txtUsername.Text.Trim();
            SetControlStates();
        }

        /// <summary>
        /// Rules: the account-settings check box is hidden when the policy disables it. Vault
        /// browsing needs a host, and entry browsing needs prompt-with-list off plus a vault name
        /// and a host. The username field is off while account settings are used, and the widgets
        /// in sgAlwaysPromptList are off while prompt-with-list is on.
        /// </summary>
        private void SetControlStates()
        {
            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            butBrowseVault.Sensitive = !string.IsNullOrEmpty(Host);
            txtEntryName.Sensitive = !chkPromptList.Active;
            butBrowseEntry.Sensitive = !chkPromptList.Active && !string.IsNullOrEmpty(txtVaultName.Text) && !string.IsNullOrEmpty(Host);
            txtUsername.Sensitive = !chkUseMyAccountSettings.Active;
            sgAlwaysPromptList.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
        }
    }
}
