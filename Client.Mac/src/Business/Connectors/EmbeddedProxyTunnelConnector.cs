/*
 * Supplies the embedded proxy tunnel view for both flag values of its descriptor. CreateFrame
 * wraps the connection result in a tunnel view controller with no other setup.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor), true)]
    public class EmbeddedProxyTunnelConnector : EmbeddedConnector
    {
        public EmbeddedProxyTunnelConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedProxyTunnelViewController(result);
        }
    }
}
