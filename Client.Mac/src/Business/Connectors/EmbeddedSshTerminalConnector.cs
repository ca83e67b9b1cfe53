/*
 * Registers one embedded SSH terminal connector for two entry types, PuTTY entries in SSH sub-mode
 * and native SSH shell entries. Its helper prepares a terminal from the entry, converting PuTTY
 * settings first, and its frame method wraps each result in a terminal view controller.
 */
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyConnectionType.Ssh, true)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor), true)]
    public class EmbeddedSshTerminalConnector : EmbeddedConnector
    {
        #region Public Methods

        public static void SetTerminal(SshTerminal terminal, Connection connection)
        {
            if (terminal == null)
            {
                return;
            }

            // PuTTY SSH entries keep their settings under Putty, so these are converted and
            // written into connection.Terminal before setup; this overwrites any terminal settings
            // the entry already held. Other types and sub-modes go straight to setup.
            if (connection.ConnectionType == ConnectionType.Putty)
            {
                if (connection.SubMode == (int)PuttyConnectionType.Ssh)
                {
                    connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
                }
            }
            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        #endregion

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSshTerminalViewController(result);
        }

    }
}
