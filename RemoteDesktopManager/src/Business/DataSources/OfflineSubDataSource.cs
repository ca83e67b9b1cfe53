/*
 * Base class for offline-capable sub data sources whose hooks default to no-ops: GoOffline,
 * GoOnline and PrepareConnections do nothing unless overridden. Both virtual flags default to
 * true, and IsLocked is plain stored state.
 */
using System.Collections.Generic;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class OfflineSubDataSource : SubDataSource
    {
        public virtual bool ClearOfflineOnLoad => true;

        public bool IsLocked { get; set; }

        public virtual bool IsOfflineLogsSupported => true;

        public virtual void GoOffline()
        {

        }

        public virtual void GoOnline()
        {

        }

        public virtual void PrepareConnections(ConnectionEngine engine, List<Connection> connections)
        {
            
        }
    }
}
