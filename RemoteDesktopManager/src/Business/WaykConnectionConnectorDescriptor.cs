/*
 * Requests the Wayk connector from the factory, with embedding on only when the caller does not
 * demand an external application.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class WaykConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override Connectors.BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            bool embed = false;
            // Within that, either the connection's OpenEmbedded flag or an EmbeddedTab request is
            // enough to embed.
            if (openConnectionMode != OpenConnectionMode.ExternalApplication)
                if (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EmbeddedTab)
                {
                    embed = true;
                }

            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed);
        }
    }
}
