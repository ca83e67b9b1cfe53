using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (NativeTelnetConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof (PuttyConnectionTypeDescriptor), (int)PuttyConnectionType.Telnet, true)]
    public class EmbeddedTelnetTerminalConnector : EmbeddedConnector
    {
        public EmbeddedTelnetTerminalConnector()
        {
        }

        /// <summary>
        /// A null terminal is a no-op, so the connection's terminal settings are left untouched
        /// when there is nothing to set up.
        /// </summary>
        public static void SetTerminal(TelnetTerminal terminal, Connection connection)
        {
            if (terminal == null)
            {
                return;
            }

            //need to update the setting of the terminal if it's a putty connection
            if (connection.ConnectionType == ConnectionType.Putty && connection.SubMode == (int) PuttyConnectionType.Telnet)
            {
                // A PuTTY entry in Telnet mode keeps its settings in the Putty part, so the terminal
                // settings are rebuilt from it before setup; password prompting is turned off on
                // the rebuilt settings.
                connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
                connection.Terminal.AlwaysAskForPassword = false;
            }

            // Runs after the rebuild above so the terminal is set up from the refreshed settings.
            DaldevelTerminalManager.SetupTelnetTerminal(terminal, connection);
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedTelnetTerminalViewController(result);
        }
    }
}
