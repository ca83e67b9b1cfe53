/*
 * Registers the embedded connector for Putty SSH tunnel connections, and CreateFrame wraps each
 * connection result in a new EmbeddedSshTunnelViewController that hosts the session.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Services;

    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyConnectionType.SshTunnel, true)]
    public class EmbeddedSshTunnelConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSshTunnelViewController(result);
        }
    }
}
