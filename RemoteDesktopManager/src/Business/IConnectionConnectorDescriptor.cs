/*
 * Pairs a ConnectionTypeDescriptor with its hooks. CreateConnector builds a BaseConnector for a
 * connection and an open mode, and AfterConnect and AfterClose then receive the connection or its
 * ConnectionResult.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IConnectionConnectorDescriptor
    {
        ConnectionTypeDescriptor Descriptor { get; }

        void AfterConnect(Connection connection);

        void AfterClose(ConnectionResult connectionResult);

        BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode);
    }
}
