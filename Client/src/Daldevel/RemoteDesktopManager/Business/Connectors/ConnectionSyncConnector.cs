/*
 * Handles opening a synchronization entry by running the synchronization for that connection
 * through SyncTypeManager instead of starting a session, and returns no connection result.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(ConnectionSyncTypeDescriptor))]
public class ConnectionSyncConnector(ConnectionEngine engine) : BaseCoreConnector(engine)
{
    public override ConnectionResult? Connect(Connection connection, OpenConnectionParameter parameter)
    {
        SyncTypeManager.Synchronize(this.Engine, connection);
        return null;
    }
}
