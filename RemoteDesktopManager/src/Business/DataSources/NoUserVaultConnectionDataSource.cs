/*
 * A read-only XML data source that never yields or stores connections: every load method returns
 * null, every save returns false and no session change is ever reported. Offline use is switched
 * off, caching lasts only for the session, and the offline mode setting is never written when the
 * object is serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class NoUserVaultConnectionDataSource : XmlConnectionDataSource
    {
        #region Overrides

        public override bool IsCustomOffline => true;

        public override bool IsIntelligentCachingEnabled => true;

        /// <summary>
        /// The setter discards whatever is assigned, so IsReadOnly stays true.
        /// </summary>
        public override bool IsReadOnly { get => true; set { } }

        [XmlIgnore]
        public override SessionCachingType SessionCachingType => SessionCachingType.SessionOnly;

        public override bool SupportOfflineMode => false;

        public override bool SupportSubConnectionMigration => false;

        protected override OfflineMode OfflineModeOverride => OfflineMode.OnlineOnly;

        /// <summary>
        /// Callers receive null rather than an empty array and must handle it.
        /// </summary>
        public override Connection[] GetConnections(Managers.ConnectionEngine engine = null)
        {
            return null;
        }

        public Connection[] GetConnectionsNoCache(BaseConnectionDataSource dataSource)
        {
            return null;
        }

        public override bool HasSessionChanged(ConnectionEngine engine)
        {
            return false;
        }

        public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            return null;
        }

        public override bool? SaveConnection(Connection connection, Managers.ConnectionEngine engine = null)
        {
            // The bool? result is always false here, never null.
            return false;
        }

        public override bool ShouldSerializeOfflineMode()
        {
            return false;
        }

        #endregion

        protected override Connection[] LoadData()
        {
            return null;
        }

        protected override bool SaveData(List<Connection> list)
        {
            return false;
        }
    }
}
