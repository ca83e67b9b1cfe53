/*
 * Finds the Xterm of an open embedded terminal, looked up either from a connection or from a view.
 * By connection, the current embedded view is used when its connection ID matches, otherwise the
 * first child with that ID. By view, the terminal is read from the SSH or Telnet view types
 * directly. Unsupported types, null input or no open view all give null.
 */
using System.Linq;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TerminalScriptManager
    {
        public static Xterm GetOpenedEmbeddedTerminal(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Accepts SSH shell, Telnet, or RDPConfigured with SubMode 0; for example
            // RDPConfigured with SubMode 1 returns null.
            if (connection.ConnectionType != ConnectionType.SSHShell && connection.ConnectionType != ConnectionType.Telnet &&
                (connection.ConnectionType != ConnectionType.RDPConfigured || connection.SubMode != 0))
            {
                return null;
            }

            IBaseEmbeddedView freEmbeddedView;

            // The current view is checked first, so it wins over any child sharing the same
            // connection ID.
            if (EmbeddedViewManager.CurrentConnection != null && EmbeddedViewManager.CurrentConnection.ID == connection.ID)
            {
                freEmbeddedView = EmbeddedViewManager.CurrentEmbeddedView;
            }
            else
            {
                var child = EmbeddedViewManager.Children.FirstOrDefault(c => c.Connection != null && c.Connection.ID == connection.ID);
                freEmbeddedView = child?.EmbeddedView;
            }

            // Views that do not implement IDaldevelTerminalView give null.
            return (freEmbeddedView as IDaldevelTerminalView)?.Terminal;
        }

        public static Xterm GetOpenedEmbeddedTerminal(IBaseEmbeddedView embeddedView)
        {
            if (!(embeddedView is BaseEmbeddedView freEmbeddedView))
            {
                return null;
            }

            if (freEmbeddedView?.Connection == null)
            {
                return null;
            }

            // Unlike the connection overload, RDPConfigured is not accepted here.
            if (freEmbeddedView.Connection.ConnectionType != ConnectionType.SSHShell && freEmbeddedView.Connection.ConnectionType != ConnectionType.Telnet)
            {
                return null;
            }

            // A view with an SSH or Telnet connection that is neither of these two view types
            // returns null.
            if (freEmbeddedView is EmbeddedSshTerminalView embeddedSshTerminalView)
            {
                return embeddedSshTerminalView.Terminal;
            }
            if (freEmbeddedView is EmbeddedTelnetTerminalView embeddedTelnetTerminalView)
            {
                return embeddedTelnetTerminalView.Terminal;
            }
            return null;
        }
    }
}
