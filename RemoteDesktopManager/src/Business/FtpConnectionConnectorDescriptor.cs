/*
 * Maps an FTP connection to a connector. Sub-mode 0 asks the factory for this descriptor's
 * connector, and every other sub-mode value, including 1 and 2, returns null, so the caller gets
 * no connector.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class FtpConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            if (connection.SubMode == 0)
            {
                // The open mode is not consulted in this branch, and embedding is always off.
                return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, false);
            }

            if (connection.SubMode == 1 && openConnectionMode != OpenConnectionMode.ExternalApplication)
            {
                return null;
            }

            if (connection.SubMode == 2)
            {
                return null;
            }

            return null;
        }
    }
}
