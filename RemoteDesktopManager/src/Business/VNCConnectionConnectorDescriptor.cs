/*
 * Requests the VNC connector from the factory, embedded or not according to the open mode and the
 * connection's own setting.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VNCConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            bool embed = false;
            // ExternalApplication keeps the connection in a separate window. Otherwise EmbeddedTab
            // or OpenEmbedded turns embedding on.
            if (openConnectionMode != OpenConnectionMode.ExternalApplication)
                if (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EmbeddedTab)
                {
                    embed = true;
                }

            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed);
        }
    }
}
