/*
 * Signs a personal hub data source in to the authentication service and connects it. Login returns
 * at once when the data source is already logged in. Otherwise it looks up an already connected
 * user by user name and, if one exists, fetches that account's settings over HTTP to learn whether
 * a fresh prompt is forced. Without a forced prompt it first tries the stored device key. If that
 * fails, it generates a new key pair, authenticates interactively with the public key, and
 * connects with both private keys. AuthenticatedUserId is the shared state from which BearerToken
 * and ReEncryptWithDeviceKey resolve the connected user.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Filled from camelCase JSON, so a "forcePrompt" property maps to ForcePrompt; the value stays
    /// false when the property is absent.
    /// </summary>
    public class HubPersonalUserSettings
    {
        public bool ForcePrompt { get; set; }
    }

    public class HubPersonalLegacyWebAuthentication
    {
        /// <summary>
        /// The credential subclass passes null here and overrides Login and Logoff, the members
        /// that read it.
        /// </summary>
        private readonly HubPersonalConnectionDataSource dataSource;

        public HubPersonalLegacyWebAuthentication(HubPersonalConnectionDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public string AuthenticatedUserId { get; set; }

        /// <summary>
        /// Looked up on every read; null when no user ID is set or no connected user has that ID.
        /// </summary>
        public string BearerToken =>
            !string.IsNullOrEmpty(AuthenticatedUserId)
                ? LucidAuthentication.LucidAuthentication.GetConnectedUserById(AuthenticatedUserId)?.BearerToken
                : null;

        public virtual HubPersonalUserSettings GetHubPersonalUserSettings(LucidAuthenticatedUser user, string host)
        {
            // A host containing ".xyz" selects the other authority from GetAuthority.
            var lucidDevHost = host.Contains(".xyz");
            var authority = LucidAuthenticationConstants.GetAuthority(lucidDevHost);

            using (var client = new HttpClient(new HubPersonalLegacyClientDelegate(this)))
            {
                var req = new HttpRequestMessage(HttpMethod.Get,
                    $"{authority}/api/v1/account/hub-personal-settings");

                try
                {
                    // Sends on the thread pool and blocks until the response arrives, so the
                    // method stays synchronous for its callers.
                    var httpResult = System.Threading.Tasks.Task.Run(() => client.SendAsync(req))
                        .ConfigureAwait(false).GetAwaiter().GetResult();

                    var content = httpResult.Content.ReadAsStringAsync().Result;

                    if (!httpResult.IsSuccessStatusCode)
                    {
                        throw new Exception(@"Failed to add key to user: " + content);
                    }

                    var resolver = new DefaultContractResolver
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    };

                    var result = JsonConvert.DeserializeObject<HubPersonalUserSettings>(content,
                        new JsonSerializerSettings
                        {
                            ContractResolver = resolver,
                            Formatting = Formatting.Indented
                        });

                    return result;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                return null;
            }
        }

        public virtual void Login()
        {
            if (dataSource.IsLogged)
            {
                return;
            }

            var forcePrompt = false;
            var existingUser =
                LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(dataSource.UserName,
                    !dataSource.IsProd);

            if (existingUser != null)
            {
                forcePrompt = GetHubPersonalUserSettings(existingUser, dataSource.Server)?.ForcePrompt ?? false;

                AuthenticatedUserId = existingUser.UserId;
            }

            // A forced prompt skips the device key entirely; a successful device-key connection
            // keeps the ID set above.
            if (!forcePrompt && DaldevelHubPersonalLegacyDataSourceManager.ConnectFromDeviceKey(dataSource))
            {
                DaldevelHubPersonalLegacyManager.VerifyMigration(dataSource.WebAuthentication, dataSource);
                return;
            }

            // Cleared so that a cancelled interactive login leaves no ID from the previously
            // connected user.
            AuthenticatedUserId = null;

            var param = new LucidAuthenticationParams();
            // A new key pair per interactive login: the public half goes out as the public_key
            // parameter, and the private half stays local and is handed to Connect.
            var keyPair = Cryptography.Managed.GenerateKeyPair();
            var publicKeyBase64Url = Cryptography.Utils.EncodeToBase64UrlString(keyPair.PublicKey);
            var extraParams = new System.Collections.Generic.Dictionary<string, string>
            {
                { "public_key", publicKeyBase64Url }
            };

            param.PromptLogin = forcePrompt;
            param.ExtraAuthenticationParameters = extraParams;
            param.DefaultUser = dataSource.UserName;
            param.RequireKey = true;
            param.UseStaging = !dataSource.IsProd;

            var user = LucidAuthentication.LucidAuthentication.Authenticate(param);

            // Null from Authenticate means the user backed out of the prompt.
            if (user == null)
            {
                throw new UserCancelConnectionException();
            }

            AuthenticatedUserId = user.UserId;

            if (!DaldevelHubPersonalLegacyDataSourceManager.Connect(dataSource, user.PrivateKeyBase64Url,
                    keyPair.PrivateKey))
            {
                throw new UserCancelConnectionException();
            }

            // Both successful paths end with this migration check.
            DaldevelHubPersonalLegacyManager.VerifyMigration(dataSource.WebAuthentication, dataSource);
        }

        public virtual void Logoff()
        {
            DaldevelHubPersonalLegacyDataSourceManager.Disconnect(dataSource.ID);
        }

        public virtual void ReEncryptWithDeviceKey(byte[] privateKey)
        {
            LucidAuthentication.LucidAuthentication.ReEncryptWithDeviceKey(privateKey,
                LucidAuthentication.LucidAuthentication.GetConnectedUserById(AuthenticatedUserId));
        }
    }
}
