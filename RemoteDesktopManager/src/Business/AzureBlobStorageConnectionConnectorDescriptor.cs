/*
 * Overrides connector creation so that Azure Blob Storage connections always ask the factory for
 * an embedded connector. The connection and the open mode are ignored, so SeparateProcess has no
 * effect here.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AzureBlobStorageConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true);
        }
    }
}
