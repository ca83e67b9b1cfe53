/*
 * A connector whose Connect always returns null and opens nothing; unlike the other connectors
 * here, it carries no ConnectorForConnectionTypeDescriptor attribute.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    public class HyperVConnector : BaseConnector
    {
        public HyperVConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return null;
        }
    }
}
