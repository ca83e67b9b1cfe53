/*
 * Registers an embedded connector for native port forwarding that wraps each result in a
 * port-forward view controller. It also exposes a helper that applies the entry's settings to an
 * SSH terminal object.
 */
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Protocols;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor), true)]
    public class EmbeddedPortForwardConnector : EmbeddedConnector
    {
        #region Public Methods

        public static void SetTerminal(SshTerminal terminal, Connection connection)
        {
            // With no terminal object, nothing is set up and the connection is left untouched.
            if (terminal == null)
            {
                return;
            }

            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        #endregion

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedPortForwardViewController(result);
        }

    }
}
