/*
 * Maps proxy tunnel connections to an embedded proxy tunnel view; unlike several connectors here,
 * CreateFrame has no null check or exception handling, so a failing view constructor throws out of
 * it.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor), true)]
    public class EmbeddedProxyTunnelConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedProxyTunnelView(result);
        }
    }
}
