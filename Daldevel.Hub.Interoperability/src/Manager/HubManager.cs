using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Api;
using Daldevel.Hub.Interoperability.Entities.Authentication;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Manager
{
    public static class HubManager
    {
        /// <summary>
        /// Connects to the given host using the specified masterkey and returns a HubInstance object.
        /// </summary>
        /// <param name="hubHost">The root URL of the host.</param>
        /// <param name="masterkey">The masterkey of Hub.</param>
        /// <param name="lucidContext">The device's lucid context.</param>
        /// <returns>
        /// HubInstance object containing the connection to the desired Hub host.
        /// </returns>
        public static HubInstance Connect(string hubHost, string masterkey, LucidContext lucidContext)
        {
            // A null result here means the server could not be reached or did not report success,
            // and the method then returns null instead of throwing.
            AssetServerInformation serverInformation = GetServerInformation(hubHost);
            string host = hubHost.TrimEnd('/') + "/api";

            if (serverInformation == null)
            {
                return null;
            }

            HubInstance instance;

            // Only major version 1 selects the V1 client. Every other version, including any later
            // major versions, gets the V2 client.
            if (serverInformation.GetMajorServerVersion() == 1)
            {
                instance = new HubV1Instance(serverInformation);
            }
            else
            {
                instance = new HubV2Instance(serverInformation);
            }

            // Connecting can throw. For example, an invalid master key can surface as
            // InvalidMasterKeyHubException, which callers may need to catch.
            instance.Connect(host, masterkey, lucidContext);

            return instance;
        }

        /// <summary>
        /// Restores a connection to the given host using a sessionKey (RDM session Key) and returns a HubInstance object.
        /// Currently does not work with V2 of RDM.
        /// </summary>
        /// <param name="hubHost">The root URL of the host.</param>
        /// <param name="tokenId">The tokenId shared by RDM as a UUID.</param>
        /// <param name="sessionKey">The session key shared by RDM.</param>
        /// <param name="lucidContext">The device's lucid context.</param>
        /// <returns>
        /// HubInstance object containing the connection to the desired Hub host.
        /// </returns>
        public static HubInstance RestoreConnection(string hubHost, string tokenId, byte[] sessionKey, LucidContext lucidContext)
        {
            // There is no null check on this path, so an unreachable server passes null into the
            // V1 instance.
            AssetServerInformation serverInformation = GetServerInformation(hubHost);
            string host = hubHost.TrimEnd('/') + "/api";

            // Restoring always builds a V1 instance whatever the server version is, which matches
            // the summary note that V2 is not supported.
            var instance = new HubV1Instance(serverInformation);

            instance.Restore(host, tokenId, sessionKey, lucidContext);

            return instance;
        }

        private static AssetServerInformation GetServerInformation(string host)
        {
            InfoDataEntity<AssetServerInformation> serverInfoResult = ServerInformationApi.GetServerInformation(host);

            return serverInfoResult.Result == SaveResult.Success ? serverInfoResult.Data : null;
        }
    }
}
