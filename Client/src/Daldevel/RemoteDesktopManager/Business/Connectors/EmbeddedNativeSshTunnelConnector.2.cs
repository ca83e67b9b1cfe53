/*
 * Declares two embedded connectors, one for native SSH tunnel connections and one for native port
 * forwarding. Each takes the connection engine in its constructor and returns its own view from
 * CreateFrame. Each also exposes a static helper that hands an xterm SSH terminal and a connection
 * to DaldevelTerminalManager.SetupSshTerminal.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor), true)]
    public class EmbeddedNativeSshTunnelConnector : EmbeddedConnector
    {
        public EmbeddedNativeSshTunnelConnector(ConnectionEngine engine) : base(engine) { }

        public static void SetupTerminal(XtermSsh terminal, Connection connection)
        {
            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        /// <summary>
        /// The engine argument is not used here; the view is built from the result alone.
        /// </summary>
        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            return new EmbeddedNativeSSHTunnelView(result);
        }
    }

    [ConnectorForConnectionTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor), true)]
    public class EmbeddedPortForwardConnector : EmbeddedConnector
    {
        public EmbeddedPortForwardConnector(ConnectionEngine engine) : base(engine) { }

        /// <summary>
        /// Unlike SetupTerminal above, this returns without calling the terminal manager when
        /// terminal is null.
        /// </summary>
        public static void SetTerminal(XtermSsh terminal, Connection connection)
        {
            if (terminal == null) return;

            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            return new EmbeddedSSHPortForwardView(result);
        }
    }
}
