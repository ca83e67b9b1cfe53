/*
 * Connector registered for the connection-sync type descriptor. Opening such a connection runs
 * SyncTypeManager.Synchronize on it and returns null rather than a ConnectionResult, whatever the
 * open mode.
 */
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(ConnectionSyncTypeDescriptor))]
    public class ConnectionSyncConnector : BaseConnector
    {
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            SyncTypeManager.Synchronize(connection);
            return null;
        }
    }
}
