/*
 * Creates the embedded SSH tunnel terminal view for the true flag of its descriptor. It also
 * exposes a static helper that passes an existing SshTerminal and its connection to
 * DaldevelTerminalManager.SetupSshTerminal.
 */
using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor), true)]
    public class EmbeddedSshTerminalTunnelConnector : EmbeddedConnector
    {
        public EmbeddedSshTerminalTunnelConnector()
        {
        }

        /// <summary>
        /// A null terminal returns without calling the manager; the connection argument is not
        /// checked here.
        /// </summary>
        public static void SetTerminal(SshTerminal terminal, Connection connection)
        {
            if (null == terminal)
            {
                return;
            }

            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }
     
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSshTerminalTunnelViewController(result);
        }
    }
}
