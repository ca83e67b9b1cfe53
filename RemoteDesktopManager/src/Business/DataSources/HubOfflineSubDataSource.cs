/*
 * Handles login and offline mode for hub data sources. HubWebAuthentication.Login tries three ways
 * to connect, in order: an application password under PowerShell, then a stored device key, then
 * an interactive authentication built from the server configuration. The last way ends by
 * connecting the data source with the returned user key and a freshly generated private key.
 * HubOfflineSubDataSource switches the parent hub source and its user vault to offline and
 * decrypts cached connections with keys held by DaldevelHubDataSourceManager. When offline mode
 * can't be set up, it logs off and locks the parent, private and global offline sources together,
 * and GoOnline unlocks the same three.
 */
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Transaction state stamped with the local time of its creation, starting with a new hub state
    /// and an empty vault dictionary.
    /// </summary>
    public class TimestampTransactionStates : Daldevel.Hub.Clients.TransactionStates
    {
        public TimestampTransactionStates()
        {
            this.UpdatedOn = DateTime.Now;
            this.System = new Daldevel.Hub.Clients.HubTransactionState();
            this.Vaults = new Dictionary<string, Daldevel.Hub.Clients.VaultTransactionState>();
        }

        public DateTime UpdatedOn { get; set; }
    }

    public class HubWebAuthentication
    {
        private readonly HubConnectionDataSource dataSource;
        public HubWebAuthentication(HubConnectionDataSource dataSource)
        {
            this.dataSource = dataSource;

        }

        /// <summary>
        /// Looked up again on every access from the data source's user name, against staging when
        /// the source is not production; null when there is no data source.
        /// </summary>
        public LucidAuthenticatedUser? User
        {
            get
            {
                if (dataSource == null)
                    return null;
                return LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(dataSource.UserName, !dataSource.IsProd);
            }
        }

        public void Login(Daldevel.Hub.Clients.ServerConfiguration serverConfiguration)
        {
            // A source that is already logged in is left as is, so calling Login twice does not
            // prompt again.
            if (dataSource.IsLogged)
                return;

            // The scripting path decodes the stored password from base64 and connects with the
            // scripting tenant; it never falls through to the device key or interactive login, and
            // a failed connect is reported as a cancellation.
            if (PowerShellManager.IsPowerShell && !string.IsNullOrEmpty(dataSource.ScriptingApplicationPassword))
            {
                var key = Cryptography.Utils.DecodeFromBase64(dataSource.ScriptingApplicationPassword);
                if (!DaldevelHubDataSourceManager.ConnectWithApplicationPassword(dataSource, dataSource.ScriptingTenantID, key))
                    throw new UserCancelConnectionException();

                return;
            }

            // Without forced SSO the device key is always allowed; with it, the cached user must
            // be SSO and in the configured organization, e.g. an SSO user of organization A
            // against a configuration for organization B falls through to interactive login.
            bool useDeviceKey = (serverConfiguration.ForceSSOLogin && (User?.IsSSO == true && User.OrgId == serverConfiguration.OrganizationId)) || !serverConfiguration.ForceSSOLogin;

            // Forced prompt login skips the device key entirely, even when one would work.
            if (!serverConfiguration.ForcePromptLogin && useDeviceKey && DaldevelHubDataSourceManager.ConnectFromDeviceKey(dataSource))
                return;

            var lucidAuthenticationParams = new LucidAuthenticationParams();
            // The public half goes out with the authentication request, and the private half is
            // kept for the final Connect call.
            var keys = Managed.GenerateKeyPair();
            var publicKeyB64Url = Cryptography.Utils.EncodeToBase64UrlString(keys.PublicKey);
            Dictionary<string, string> extraAuthenticationParams = new Dictionary<string, string>();

            lucidAuthenticationParams.PublicKey = publicKeyB64Url;

            if (serverConfiguration.ForceTwoFactorAuthentication)
                extraAuthenticationParams.Add("enforceMfaConfiguration", "true");

            if (serverConfiguration.ForceTwoFactorNumberMatching)
                extraAuthenticationParams.Add("prompt_number_matching", "true");

            if (serverConfiguration.IsLoginViaOrganizationEnabled && !string.IsNullOrEmpty(serverConfiguration.OrganizationId))
                lucidAuthenticationParams.OrgId = serverConfiguration.OrganizationId;
			
			lucidAuthenticationParams.PromptLogin = serverConfiguration.ForcePromptLogin;

			// ForcePromptLogin together with ForceTwoFactorAuthentication sends "2", prompt login
			// alone sends "1", and no forced prompt sends "0".
			if (serverConfiguration.ForcePromptLogin)
				extraAuthenticationParams.Add("acr_values", serverConfiguration.ForceTwoFactorAuthentication ? "2" : "1");
			else
				extraAuthenticationParams.Add("acr_values", "0");

            if (serverConfiguration.ForceSSOLogin)
                extraAuthenticationParams.Add("skip_to_provider", "true");

            bool useEncryptionService = false;
            // The encryption service is requested only when its /healthz endpoint answers with a
            // success status; a network failure here simply leaves it out.
            if (!string.IsNullOrEmpty(serverConfiguration.EncryptionServiceUrl))
            {
                using var client = new System.Net.Http.HttpClient();
                try
                {
                    // The request is run synchronously through Task.Run and Result, so a failure
                    // arrives wrapped in the AggregateException caught below.
                    using var encryptionServiceHealth = Task.Run(() => client.GetAsync(serverConfiguration.EncryptionServiceUrl.TrimEnd('/') + "/healthz")).Result;
                    if (encryptionServiceHealth.IsSuccessStatusCode)
                    {
                        useEncryptionService = true;
                        extraAuthenticationParams.Add("use_encryption_service", "true");
                    }
                }
                catch (AggregateException e)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(e);
                }
            }

            lucidAuthenticationParams.ExtraAuthenticationParameters = extraAuthenticationParams;
            lucidAuthenticationParams.DefaultUser = dataSource.UserName;
            lucidAuthenticationParams.UseStaging = !dataSource.IsProd;
            lucidAuthenticationParams.RequireKey = true;

            // A null user means the interactive authentication produced no user and is treated as
            // a cancellation.
            var user = LucidAuthentication.LucidAuthentication.Authenticate(lucidAuthenticationParams);

            if (user == null)
                throw new UserCancelConnectionException();

            // The encryption service is used only if the health check passed and the authenticated
            // user is an SSO user.
            useEncryptionService = useEncryptionService && user.IsSSO;


            if (!DaldevelHubDataSourceManager.Connect(dataSource, user.PrivateKeyBase64Url, keys.PrivateKey, useEncryptionService))
                throw new UserCancelConnectionException();
        }

        /// <summary>
        /// Does nothing when no connected user is found for the data source.
        /// </summary>
        public void Logoff()
        {
            if (this.User != null)
                LucidAuthentication.LucidAuthentication.LogOff(this.User);
        }

        public void ReEncryptWithDeviceKey(byte[] privateKey)
        {
            LucidAuthentication.LucidAuthentication.ReEncryptWithDeviceKey(privateKey, this.User);
        }
    }

    public class HubOfflineSubDataSource : OfflineSubDataSource
    {
        /// <summary>
        /// Cached offline data is kept on load, and offline logs are not offered for hub sources.
        /// </summary>
        public override bool ClearOfflineOnLoad { get { return false; } }

        public override bool IsOfflineLogsSupported { get { return false; } }

        /// <summary>
        /// Each step below either succeeds or ends in OfflineNotAvailable, which throws, so later
        /// steps run only after the earlier ones connected offline.
        /// </summary>
        public override void GoOffline()
        {
            var hubDataSource = Parent as HubConnectionDataSource;
            if (hubDataSource == null)
            {
                OfflineNotAvailable();
                return;
            }

            if (!DaldevelHubDataSourceManager.ConnectOffline(hubDataSource))
                OfflineNotAvailable();

            // The user vault source is created here when it is missing but a user vault ID exists,
            // so that it can be taken offline along with the parent.
            if (hubDataSource.UserVaultDataSource == null && hubDataSource.UserVaultId != Guid.Empty)
                hubDataSource.CreateUserVaultDataSource();

            if (!DaldevelHubDataSourceManager.ConnectOffline(hubDataSource.UserVaultDataSource as HubConnectionDataSource))
                OfflineNotAvailable();
        }

        /// <summary>
        /// Reverses OfflineNotAvailable: it unlocks the same three offline sources and then logs
        /// off the hub keys for the parent and its user vault, passing Guid.Empty when there is no
        /// vault.
        /// </summary>
        public override void GoOnline()
        {
            var hubDataSource = Parent as HubConnectionDataSource;
            IsLocked = false;
            PrivateConnectionManager.PrivateDataSource.Offline.IsLocked = false;
            GlobalConnectionManager.GlobalVaultDataSource.Offline.IsLocked = false;
            DaldevelHubDataSourceManager.LogOff(this.Parent.ID, hubDataSource?.UserVaultId ?? Guid.Empty);
        }

        public override void PrepareConnections(ConnectionEngine engine, List<Connection> connections)
        {
            var hubDataSource = Parent as HubConnectionDataSource;
            // While online, connections are only cached, with no decryption.
            if (!this.Parent.IsOffline)
            {
                hubDataSource?.SetConnectionsCache(engine, connections);
                return;
            }

            // Offline decryption needs a hub key, either already held or obtained by an offline
            // connect; without one the list is emptied so no encrypted entries are shown.
            if (!DaldevelHubDataSourceManager.HasHubKey(this.Parent.ID) && !DaldevelHubDataSourceManager.ConnectOffline(this.Parent as HubConnectionDataSource))
            {
                connections.Clear();
                return;
            }

            var id = this.Parent.ID;
            try
            {
                // Keys are decrypted first because the sensitive and password keys they produce
                // are what the following two steps use; passwords also receive the sensitive key.
                foreach (var connection in connections)
                {
                    connection.RepositoryID = this.Parent.RepositoryID;
                    DaldevelHubDataSourceManager.DecryptHubConnectionKeys(id, connection);

                    if (connection.Hub.SensitiveKey != null)
                        connection.DecryptSensitives(connection.Hub.SensitiveKey);

                    if (connection.Hub.PasswordKey != null)
                        connection.DecryptPasswords(connection.Hub.PasswordKey, connection.Hub.SensitiveKey);
                }

                hubDataSource?.SetConnectionsCache(engine, connections);
            }
            catch (DaldevelCryptoException)
            {
                // A single decryption failure empties the whole list and skips the cache, so no
                // half-decrypted set is kept.
                connections.Clear();
            }
        }

        /// <summary>
        /// Logs off, locks the parent, private and global offline sources, and then throws, so
        /// callers never return from it normally.
        /// </summary>
        private void OfflineNotAvailable()
        {
            var hubDataSource = Parent as HubConnectionDataSource;
            DaldevelHubDataSourceManager.LogOff(this.Parent.ID, hubDataSource?.UserVaultId ?? Guid.Empty);
            IsLocked = true;
            PrivateConnectionManager.PrivateDataSource.Offline.IsLocked = true;
            GlobalConnectionManager.GlobalVaultDataSource.Offline.IsLocked = true;
            throw new DisconnectConnectionException(MsgResources.OfflineNotAvailable, this.Parent, false);
        }
    }
}
