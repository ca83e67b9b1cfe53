/*
 * Creates the embedded proxy tunnel view for this connection type straight from the connection
 * result.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [ConnectorForConnectionTypeDescriptor(typeof(ProxyTunnelConnectionTypeDescriptor), true)]  // just list all the types that are handled by this connector
  public class EmbeddedProxyTunnelConnector : EmbeddedConnector
  {
    public EmbeddedProxyTunnelConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    /// <summary>
    /// There is no null check and no exception handling, so constructor errors reach the caller.
    /// </summary>
    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      return new EmbeddedProxyTunnelView(result);
    }
  }
}
