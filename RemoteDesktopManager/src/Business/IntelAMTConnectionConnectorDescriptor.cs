/*
 * Always requests a split-enabled connector for this descriptor from the factory, whatever
 * connection or open mode is passed in, including ExternalApp.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using OpenConnectionMode = Daldevel.RemoteDesktopManager.OpenConnectionMode;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class IntelAMTConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true);
        }
    }
}
