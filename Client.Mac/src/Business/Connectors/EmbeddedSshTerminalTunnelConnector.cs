/*
 * Registers an embedded connector for native SSH tunnel entries and creates a tunnel terminal view
 * controller for each connection result. Its static helper hands a terminal and the entry to the
 * shared SSH terminal setup.
 */
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.Utils;
using Daldevel.Protocols;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor), true)]
    public class EmbeddedSshTerminalTunnelConnector : EmbeddedConnector
    {
        #region Public Methods

        public static void SetTerminal(SshTerminal terminal, Connection connection)
        {
            // A null terminal returns at once, so setup runs only when a terminal object exists.
            if (terminal == null)
            {
                return;
            }

            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        #endregion


        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSshTerminalTunnelViewController(result);
        }

    }
}
