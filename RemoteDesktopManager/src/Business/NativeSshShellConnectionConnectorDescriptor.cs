/*
 * Asks the factory for the SSH shell connector and decides only whether it opens embedded.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSshShellConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            // ExternalApplication always disables embedding. Otherwise OpenEmbedded or an
            // EmbeddedTab request is enough, so OpenEmbedded false with EmbeddedTab gives true.
            bool embed = openConnectionMode != OpenConnectionMode.ExternalApplication && (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EmbeddedTab);

            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed);
        }
    }
}
