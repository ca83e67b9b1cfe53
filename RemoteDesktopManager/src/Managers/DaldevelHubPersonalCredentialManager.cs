using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Collections.Generic;
using Daldevel.Utils;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelHubPersonalCredentialManager
    {
        /// <summary>
        /// Shared static state that every method here reads. The only removal is in Connect, when a
        /// server and username pair is replaced.
        /// </summary>
        public static List<(byte[] privateKeyBytes, string server, string username, HubPersonalClient hubPersonalClient)> HubPersonalClients { get; set; } = new List<(byte[] privateKeyBytes, string server, string username, HubPersonalClient hubPersonalClient)>();

        /// <summary>
        /// Retrieve access token and add hub personal client to HubPersonalClients.
        /// </summary>
        public static (bool success, string username) Connect(HubPersonalCredentialWebAuthentication webAuthentication, string server, string username, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            // The key stored in the list is connectResult.PrivateKey, not the privateKeyBytes
            // argument.
            var connectResult = DaldevelHubPersonalManager.Connect(webAuthentication, server, privateKeyBase64Url, privateKeyBytes);

            if (!connectResult.Result)
            {
                // On failure the list is left unchanged, so any older client for this pair stays
                // usable.
                return (false, string.Empty);
            }

            // A previous entry for the same server and username is replaced, so lookups get the
            // new client and key.
            HubPersonalClients.RemoveAll(h => h.server.TrimStart("http://").TrimStart("https://") == server.TrimStart("http://").TrimStart("https://") && h.username == username);
            HubPersonalClients.Add((connectResult.PrivateKey, server, username, connectResult.HubPersonalClient));

            return (true, username);
        }

        public static Connection GetConnection(string server, string username, Guid connectionID)
        {
            var hubAuthInfo = GetHubAuthInformation(server, username);
            // FirstOrDefault on a tuple list gives a default tuple with all fields null when
            // nothing matches, so a null client means Connect has not succeeded for this pair.
            if (hubAuthInfo.hubPersonalClient == null)
            {
                return null;
            }

            Connection con;
            try
            {
                var entry = hubAuthInfo.hubPersonalClient.GetEntry(connectionID);
                con = DaldevelHubPersonalManager.ConvertEntryToConnection(hubAuthInfo.privateKeyBytes, entry);
                try
                {
                    // The static flag is on only while the password is resolved. The finally block
                    // turns it off even if resolving throws.
                    Connection.ForceResolveSensitives = true;
                    con.SetPassword(DaldevelHubPersonalManager.ResolveSensitiveOrPassword(hubAuthInfo.privateKeyBytes, con.HostPassword));
                }
                finally
                {
                    Connection.ForceResolveSensitives = false;
                }
                DaldevelHubPersonalManager.ApplyPermissionsToConnection(con);
            }
            catch (Exception ex)
            {
                // Any failure while fetching, converting or resolving is logged and reported as
                // null, the same result as when no client is found.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return null;
            }

            return con;
        }

        public static List<Connection> GetConnections(string server, string username)
        {
            var hubAuthInfo = GetHubAuthInformation(server, username);
            if (hubAuthInfo.hubPersonalClient == null)
            {
                // A null result means there is no client. A failed fetch instead returns an empty
                // list after logging.
                return null;
            }

            var connectionsList = new List<Connection>();
            try
            {
                var entries = hubAuthInfo.hubPersonalClient.GetEntries().ToList();
                connectionsList = DaldevelHubPersonalManager.GetConnectionListFromEntries(hubAuthInfo.privateKeyBytes, entries, false);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }

            return connectionsList;
        }

        public static (byte[] privateKeyBytes, string server, string username, HubPersonalClient hubPersonalClient) GetHubAuthInformation(string server, string username)
        {
            server = server.TrimStart("http://").TrimStart("https://");
            return HubPersonalClients.FirstOrDefault(h => h.server.TrimStart("http://").TrimStart("https://") == server && h.username == username);
        }

        public static HubPersonalClient GetHubPersonalClient(string server, string username)
        {
            server = server.TrimStart("http://").TrimStart("https://");
            // When there is no match, the default tuple gives null here and no exception is
            // thrown.
            return HubPersonalClients.FirstOrDefault(h => h.server.TrimStart("http://").TrimStart("https://") == server && h.username == username).hubPersonalClient;
        }
    }
}
