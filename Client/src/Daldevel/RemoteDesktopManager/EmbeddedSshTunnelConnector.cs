/*
 * Supplies the embedded view for SSH tunnel connections. Before building the view controller, it
 * turns the connection's Putty settings into a tunnel terminal.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers this connector for the Putty descriptor under ConnectionType.SshTunnel.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), ConnectionType.SshTunnel, true)]
    public class EmbeddedSshTunnelConnector : EmbeddedConnector
    {
        public EmbeddedSshTunnelConnector() : base()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // Terminal is replaced before the view controller is built, so the controller receives
            // a result that already carries the tunnel connection.
            result.Connection.Terminal = result.Connection.Putty.ToTunnelConnection();
            return new EmbeddedSshTerminalTunnelViewController(result);
        }
        
    }
}
