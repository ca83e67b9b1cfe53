using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Data source settings as a server stores them: the serialized settings, with the offline
    /// fields also given apart.
    /// </summary>
    [Serializable]
    public class DataSourceSettingsEntity
    {
        public bool AllowOfflineMode { get; set; }

        public string ConnectionCacheID { get; set; }

        /// <summary>
        /// The cache ID under the name the server's newer replies use.
        /// </summary>
        public string CacheID
        {
            get => this.ConnectionCacheID;
            set => this.ConnectionCacheID = value;
        }

        /// <summary>
        /// The vault's entries, when IncludeConnections; unchanged ones are left out while
        /// IsConnectionCached.
        /// </summary>
        public ConnectionInfoEntity[] Connections { get; set; }

        public bool IncludeConnections { get; set; }

        public string IntelligentCacheID { get; set; }

        public bool IsConnectionCached { get; set; }

        public int OfflineModeExpiration { get; set; }

        public int OfflineModeExpirationNotification { get; set; }

        public RepositoryEntity Repository { get; set; }

        public string RepositoryID { get; set; }

        public string Settings { get; set; }

        public byte[] Version { get; set; }
    }
}
