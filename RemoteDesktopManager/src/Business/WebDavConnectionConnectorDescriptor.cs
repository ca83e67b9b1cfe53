/*
 * Creates the connector for a WebDAV connection, choosing embedded or external display from the
 * open mode.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class WebDavConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override Connectors.BaseConnector? CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            var isEmbedded = false;
            // External mode always opens outside the application. Otherwise, the connection's
            // OpenEmbedded flag or the EmbedExternal mode makes it embedded.
            if (openConnectionMode != OpenConnectionMode.External)
            {
                isEmbedded = connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EmbedExternal;
            }
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, isEmbedded);
        }
    }
}
