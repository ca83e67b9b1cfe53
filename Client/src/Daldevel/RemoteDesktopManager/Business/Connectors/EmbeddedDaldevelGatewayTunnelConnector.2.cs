/*
 * Opens Daldevel Gateway tunnel entries in an embedded view built from the connection result.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedDaldevelGatewayTunnelConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // With no connection there is no view, and EmbeddedConnector.Connect then returns
            // null.
            if (result.Connection == null)
            {
                return null;
            }

            // The same result is given to the constructor and also assigned to the view's
            // ConnectionResult property.
            return new EmbeddedDaldevelGatewayTunnelView(result)
            {
                ConnectionResult = result
            };
        }
    }
}
