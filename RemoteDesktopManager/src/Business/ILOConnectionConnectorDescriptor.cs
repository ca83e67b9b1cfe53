/*
 * Gets this descriptor's connector from the factory, with split turned on only for embedded
 * opening that is not an external-app launch.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using OpenConnectionMode = Daldevel.RemoteDesktopManager.OpenConnectionMode;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ILOConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            bool splitEnabled = false;

            // Split is on if the mode is not ExternalApp and either OpenEmbedded is set or the
            // mode is Embedded. For example, Embedded mode with OpenEmbedded false still gives
            // true.
            if (openConnectionMode != OpenConnectionMode.ExternalApp && (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.Embedded))
            {
                splitEnabled = true;
            }

            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, splitEnabled);
        }
    }
}
