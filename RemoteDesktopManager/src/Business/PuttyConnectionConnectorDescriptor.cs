/*
 * Picks a PuTTY connector by the connection's sub-mode and passes that sub-mode and an embed flag
 * to the factory. The flag comes from the open mode and the connection's own preference, but
 * sub-modes 0 and 3 always request embedding.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PuttyConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            // Embedding is off when the caller demands an external application. Otherwise it needs
            // either OpenEmbedded or an embedded-tab request.
            bool embed = false;
            if (openConnectionMode != OpenConnectionMode.ExternalApplication)
                if (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EmbeddedTab)
                {
                    embed = true;
                }
            // Sub-modes 0 and 3 ignore the computed flag, so ExternalApplication still embeds for
            // them. Only sub-modes 1 and 2 use it.
            if (connection.SubMode == 0)
            {
                return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true, 0);
            }
            if (connection.SubMode == 1)
            {
                return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed, 1);
            }
            if (connection.SubMode == 2)
            {
                return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed, 2);
            }
            if (connection.SubMode == 3)
            {
                return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true, 3);
            }

			// Any other sub-mode falls back to the two-argument call with embedding off.
			return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, false);
        }
    }
}
