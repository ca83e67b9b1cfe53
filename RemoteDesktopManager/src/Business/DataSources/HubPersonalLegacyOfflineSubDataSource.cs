/*
 * Provides offline mode for legacy personal hub data sources. GoOffline asks the manager to
 * connect offline, and on failure it disconnects, locks itself and throws. PrepareConnections
 * decrypts every cached connection with the data key the manager holds for the parent ID, or
 * empties the list when there is no key. GoOnline unlocks and disconnects.
 */
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalLegacyOfflineSubDataSource : OfflineSubDataSource
    {
        /// <summary>
        /// Cached offline data is kept when the data source loads.
        /// </summary>
        public override bool ClearOfflineOnLoad { get { return false; } }

        public override void GoOffline()
        {
            var hubDataSource = Parent as HubPersonalConnectionDataSource;
            if (hubDataSource == null)
            {
                OfflineNotAvailable();
                return;
            }

            if (!DaldevelHubPersonalLegacyDataSourceManager.ConnectOffline(hubDataSource))
            {
                OfflineNotAvailable();
                return;
            }
        }

        public override void GoOnline()
        {
            IsLocked = false;
            DaldevelHubPersonalLegacyDataSourceManager.Disconnect(this.Parent.ID);
        }

        public override void PrepareConnections(ConnectionEngine engine, List<Connection> connections)
        {
            // Without a data key nothing can be decrypted, so the list is emptied rather than
            // showing encrypted entries.
            if (!DaldevelHubPersonalLegacyDataSourceManager.HasDataKey(this.Parent.ID))
            {
                connections.Clear();
                return;
            }

            var id = this.Parent.ID;
            foreach (var connection in connections)
            {
                // The same data key decrypts both sensitive fields and passwords, and no separate
                // sensitive key is passed for passwords.
                var dataKey = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(id);
                connection.DecryptSensitives(dataKey);
                connection.DecryptPasswords(dataKey, null);
            }
        }

        /// <summary>
        /// Unlike the hub version, it locks only this offline source before throwing.
        /// </summary>
        private void OfflineNotAvailable()
        {
            DaldevelHubPersonalLegacyDataSourceManager.Disconnect(this.Parent.ID);
            IsLocked = true;
            throw new DisconnectConnectionException(MsgResources.OfflineNotAvailable, this.Parent);
        }
    }
}
