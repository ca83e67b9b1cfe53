using Daldevel.Cryptography;
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelHubPersonalLegacyCredentialManager
    {
        /// <summary>
        /// HubPersonal legacy credential provider. Used for HubPersonal data source.
        /// </summary>

        // HubPersonal Manager Credential
        public static List<(byte[] PrivateKey, string Server, string Username, HubPersonalClient Client)> HubPersonalClients { get; set; } = new List<(byte[], string, string, HubPersonalClient)>();

        /// <summary>
        /// Returns true only after the user fetch, the Lucid encryption context and both decryption
        /// steps succeed. It returns false at once when no device key is stored or the
        /// authentication has no user id.
        /// </summary>
        public static bool ConnectFromDeviceKey(HubPersonalLegacyCredentialWebAuthentication webAuthentication, string server, string username)
        {
            if (OptionManager.OptionSensitive.DeviceKey == null || webAuthentication.AuthenticatedUserId == null)
            {
                return false;
            }

            // Pass the http client instead of the token so that an expired token can be renewed
            HubPersonalClient client = new HubPersonalClient(new HttpClient(new HubPersonalLegacyClientDelegate(webAuthentication)))
            {
                BaseUrl = server
            };

            // Make sure we can properly retrieve the user. (By using a valid token!)
            User user = null;
            try
            {
                // Fetching the user also proves the token works. Any exception is logged, then
                // caught by the null check below and turned into false.
                user = client.GetUser();
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            if (user == null)
            {
                return false;
            }

            // An empty DkPrivateKey makes the user see a message to visit the website to
            // initialize the vault, and the connect fails.
            if (string.IsNullOrEmpty(user.DkPrivateKey))
            {
                UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
                return false;
            }

            // Ensure we hold the lucid account
            Daldevel.Hub.Lucid.Clients.EncryptionContext lucidAccount = null;
            try
            {
                // Uses its own HttpClient built on the same authentication delegate, so a failure
                // here is also logged and becomes false.
                lucidAccount = GetLucidEncryptionContext(webAuthentication, server);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            if (lucidAccount == null)
            {
                return false;
            }

            // Decrypt private user key
            byte[] userPrivateKey = null;
            // Two steps: the base64url device-encrypted private key from Lucid is decrypted with
            // the local base64url device key. The result is the key that asymmetrically decrypts
            // the user's standard-base64 DkPrivateKey.
            try
            {
                // Decrypt DK Private Key
                var userPrivateKeyTemp = Managed.Decrypt(Cryptography.Utils.DecodeFromBase64Url(lucidAccount.DeviceEncryptedPrivateKey), Cryptography.Utils.DecodeFromBase64Url(OptionManager.OptionSensitive.DeviceKey.Key));
                userPrivateKey = Managed.DecryptAsymmetric(Cryptography.Utils.DecodeFromBase64(user.DkPrivateKey), userPrivateKeyTemp);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
                // A decryption exception fails quietly after logging, while a null result below
                // shows the user a message.
                return false;
            }

            if (userPrivateKey == null)
            {
                UIManager.ShowMessage(MsgResources.UnableToDecryptTheData);
                return false;
            }

            // A previous session for the same server and user is replaced, so lookups get the new
            // client and key.
            HubPersonalClients.RemoveAll(h => StringUtils.TrimStart(StringUtils.TrimStart(h.Server, "http://"), "https://") == StringUtils.TrimStart(StringUtils.TrimStart(server, "http://"), "https://") && h.Username == username);
            // Because RemoveAll runs before Add, the list holds at most one entry per normalized
            // server and username.
            HubPersonalClients.Add((userPrivateKey, server, username, client));

            return true;
        }

        // Same as KeyManager, but with hubpersonal
        // Connect from hubpersonal profile
        public static (bool success, string login) Connect(HubPersonalLegacyCredentialWebAuthentication webAuthentication, string server, string username, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            // Connect to HubPersonal using old manager
            var connection = DaldevelHubPersonalLegacyManager.Connect(webAuthentication, server, privateKeyBase64Url, privateKeyBytes);

            // Item1 is the success flag; on success Item2 is stored as the client and Item3 as the
            // private key. The username passed in is returned as the login.
            if (!connection.Item1)
            {
                return (false, string.Empty);
            }

            HubPersonalClients.RemoveAll(h => StringUtils.TrimStart(StringUtils.TrimStart(h.Server, "http://"), "https://") == StringUtils.TrimStart(StringUtils.TrimStart(server, "http://"), "https://") && h.Username == username);
            HubPersonalClients.Add((connection.Item3, server, username, connection.Item2));

            return (true, username);
        }

        public static Connection GetConnection(string server, string username, Guid connectionID)
        {
            // With no session, FirstOrDefault yields the default tuple, so the client is null and
            // the method returns null.
            var (hubDekEncryptionKey, _, _, hubPersonalClient) = GetHubAuthInformation(server, username);

            if (hubPersonalClient == null)
            {
                return null;
            }

            Connection finalEntry;
            try
            {
                // Get Entries from HubPersonal server
                Entry entry = hubPersonalClient.GetEntry(connectionID);

                // Convert hubpersonal Entries to connections
                finalEntry = DaldevelHubPersonalLegacyManager.ConvertEntryToConnection(hubDekEncryptionKey, entry);

                // Resolve sensitives
                try
                {
                    // The static flag is set only around resolving the password, and the finally
                    // block clears it even if resolving throws.
                    Connection.ForceResolveSensitives = true;
                    finalEntry.SetPassword(DaldevelHubPersonalLegacyManager.ResolveSensitiveOrPassword(hubDekEncryptionKey, finalEntry.HostPassword));
                }
                finally
                {
                    Connection.ForceResolveSensitives = false;
                }

                // Apply permissions
                DaldevelHubPersonalLegacyManager.ApplyPermissionsToConnection(finalEntry);

            }
            catch (Exception ex)
            {
                // Any failure in fetching, converting, resolving or applying permissions is logged
                // silently and gives null, the same result as having no session.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return null;
            }

            return finalEntry;
        }

        /// <summary>
        /// Get all connections from HubPersonal
        /// </summary>
        /// <param name="server"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<Connection> GetConnections(string server, string username)
        {
            var (hubDekEncryptionKey, _, _, hubPersonalClient) = GetHubAuthInformation(server, username);

            if (hubPersonalClient == null)
            {
                // Null here means no session, while a failed fetch below still returns an empty
                // list, so callers can tell the two apart.
                return null;
            }

            // Connections container
            List<Connection> connections = new List<Connection>();

            try
            {
                // Get Entries from HubPersonal server
                List<Entry> entries = hubPersonalClient.GetEntries().ToList();

                // Create connections with entries
                connections = DaldevelHubPersonalLegacyManager.GetConnectionListFromEntries(hubDekEncryptionKey, entries, false);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }

            return connections;
        }

        public static (byte[] PrivateKey, string Server, string Username, HubPersonalClient Client) GetHubAuthInformation(string server, string username)
        {
            server = StringUtils.TrimStart(StringUtils.TrimStart(server, "http://"), "https://");
            // Each server and user has at most one session; a later connect replaces it.
            return HubPersonalClients.FirstOrDefault(h => StringUtils.TrimStart(StringUtils.TrimStart(h.Server, "http://"), "https://") == server && h.Username == username);
        }

        public static HubPersonalClient GetHubPersonalClient(string server, string username)
        {
            server = StringUtils.TrimStart(StringUtils.TrimStart(server, "http://"), "https://");
            // When no session matches, the default tuple's Client is null, so this returns null
            // rather than throwing.
            return HubPersonalClients.FirstOrDefault(h => StringUtils.TrimStart(StringUtils.TrimStart(h.Server, "http://"), "https://") == server && h.Username == username).Client;
        }

        public static Daldevel.Hub.Lucid.Clients.EncryptionContext GetLucidEncryptionContext(HubPersonalLegacyCredentialWebAuthentication webAuthentication, string host)
        {
            using HttpClient httpClient = new HttpClient(new HubPersonalLegacyClientDelegate(webAuthentication));


            // The authority depends only on whether the host contains ".xyz".
            string authority = Daldevel.RemoteDesktopManager.Business.LucidAuthentication.LucidAuthenticationConstants.GetAuthority(host.Contains(".xyz"));
            Daldevel.Hub.Lucid.Clients.LucidClient lucidClient = new Daldevel.Hub.Lucid.Clients.LucidClient(authority, httpClient);

            // The call runs synchronously before the using declaration disposes the HttpClient at
            // method exit. A missing device key passes a null id.
            return lucidClient.ApiV1AccountEncryptionContext(OptionManager.OptionSensitive.DeviceKey?.Id);
        }
    }
}
