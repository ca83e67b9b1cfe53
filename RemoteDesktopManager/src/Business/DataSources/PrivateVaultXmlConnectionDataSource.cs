/*
 * Keeps the current user's private connections as XML, encrypted with the lowercase user info ID
 * as both password and salt, and stored through PrivateConnectionManager. Reads go through
 * LoadData, which loads by a cache ID, records that ID in Engine.ConnectionCacheID and clears
 * LastCacheID. HasSessionChanged shares LastCacheID with LoadData: the ID it fetches for
 * comparison is the one the next load uses. Writes serialize, encrypt and save, then call Refresh.
 * Session caching and offline settings come from ConnectionManager's current data source.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class PrivateVaultXmlConnectionDataSource : XmlConnectionDataSource
    {
        public override bool IsCustomOffline => true;

        public override bool IsIntelligentCachingEnabled => VaultModeParentDataSource.IsIntelligentCachingEnabled;

        public override bool IsReadOnly
        {
            // Read-only when the base flag is set or when the offline manager is neither online
            // nor writable offline.
            get { return base.IsReadOnly || !OfflineManager.IsOnlineOrWritableOffline; }
            set { base.IsReadOnly = value; }
        }

        [XmlIgnore]
        public override SessionCachingType SessionCachingType => ConnectionManager.DataSource.SessionCachingType;
        public override bool SupportOfflineMode => ConnectionManager.DataSource.SupportOfflineMode;
        public override bool SupportSubConnectionMigration => false;
        protected override OfflineMode OfflineModeOverride => ConnectionManager.DataSource.OfflineMode;
        /// <summary>
        /// Set by HasSessionChanged and cleared by every LoadData, so a load right after a change
        /// check reuses that ID instead of fetching another.
        /// </summary>
        private string LastCacheID { get; set; }


        public override Connection[] GetConnections()
        {
            return LoadData();
        }

        /// <summary>
        /// Reads from the given data source's security store without using a cache ID, and returns
        /// null when nothing is stored or decryption gives an empty string.
        /// </summary>
        public Connection[] GetConnectionsNoCache(BaseConnectionDataSource dataSource)
        {
            var json = dataSource.Security.GetPrivateConnections();

            if (string.IsNullOrEmpty(json))
                return null;

            json = DecryptContent(json);

            if (string.IsNullOrEmpty(json))
                return null;

            return ReadXml(json);
        }

        public string GetContent(System.Collections.Generic.IEnumerable<Connection> list)
        {
            string content = WriteXml(list.ToArray());

            // Returns null without a user ID, because the key is derived from that ID.
            if (string.IsNullOrEmpty(content) || !SecurityManager.UserInfoID.HasValue)
                return null;

            // Must match the first, lowercase attempt in DecryptContent.
            content = Managers.EncryptionManager.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString().ToLowerInvariant(), SecurityManager.UserInfoID.Value.ToString().ToLowerInvariant());

            return content;
        }

        public override bool HasSessionChanged()
        {
            if (!SecurityManager.UserInfoID.HasValue)
                return false;

            // Under AlwaysFetchFromServer every check reports a change, so every check leads to a
            // reload.
            if (CachingMode == CachingMode.AlwaysFetchFromServer)
                return true;

            LastCacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();

            // For example, if the fetched ID is "B" and the engine holds "A", this returns true
            // and the next LoadData loads "B".
            return LastCacheID != Engine.ConnectionCacheID;
        }

        public override System.Collections.Generic.IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            return LoadData();
        }

        public override bool? SaveConnection(Connection connection)
        {
            // A connection marked for offline deletion arrives through save and is deleted instead
            // of written.
            if (connection.OfflineAction == OfflineAction.Delete)
            {
                return DeleteConnection(connection);
            }

            return base.SaveConnection(connection);
        }

        public override bool ShouldSerializeOfflineMode()
        {
            return false;
        }

        protected override Connection[] LoadData()
        {
            // Gives an empty array, not null, when there is no user.
            if (!SecurityManager.UserInfoID.HasValue)
                return Array.Empty<Connection>();

            var cacheId = LastCacheID;

            if (string.IsNullOrEmpty(cacheId))
                cacheId = PrivateConnectionManager.GetPrivateConnectionCacheID();

            string json = PrivateConnectionManager.LoadConnectionContent(cacheId, false);

            json = DecryptContent(json);

            var list = ReadXml(json);

            // Records the loaded ID so later change checks compare against it, and clears
            // LastCacheID so the next load fetches a fresh ID unless a check sets one first.
            Engine.ConnectionCacheID = cacheId;
            LastCacheID = string.Empty;

            return list;
        }

        protected override bool SaveData(System.Collections.Generic.List<Connection> list)
        {
            // Inside a batch, the write is skipped and success is returned.
            if (IsInBatch) return true;

            if (!SecurityManager.UserInfoID.HasValue)
            {
                LogManager.LogDebug("SaveData: SecurityManager.UserInfoID is null", DebugLevel.High);
                return false;
            }

            var content = GetContent(list);

            if (string.IsNullOrEmpty(content))
                return false;

            PrivateConnectionManager.SaveConnectionContent(content);

            PrivateConnectionManager.Refresh();

            return true;
        }

        private static string DecryptContent(string content)
        {
            if (!SecurityManager.UserInfoID.HasValue)
                return string.Empty;

            var userInfoId = SecurityManager.UserInfoID.Value;

            //retro compatibility 
            try
            {
                // Content is tried first with the lowercase ID, the form that GetContent writes.
                var idStr = userInfoId.ToString().ToLowerInvariant();
                content = Managers.EncryptionManager.DecryptWithSalt(content, idStr, idStr);
            }
            catch (CryptographicException ex)
            {
                // On a CryptographicException the same content is retried with the uppercase ID.
                var idStr = userInfoId.ToString().ToUpperInvariant();
                try
                {
                    content = Managers.EncryptionManager.DecryptWithSalt(content, idStr, idStr);
                }
                catch
                {
                    // If both attempts fail, the first exception is logged and an empty string is
                    // returned.
                    LogManager.LogDebug(ex);
                    return string.Empty;
                }
            }

            return content;
        }

    }
}
