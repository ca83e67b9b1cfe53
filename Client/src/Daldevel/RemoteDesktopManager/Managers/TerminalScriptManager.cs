/*
 * Finds the Xterm terminal behind an open embedded view, looking it up either by connection or
 * directly from a view, and returns null whenever no terminal applies. The connection overload
 * checks the connection type first. It then uses the current embedded view if that view's
 * connection has the same ID; otherwise it takes the first open tab whose connection has that ID.
 */
using System.Linq;
using Client.Interfaces;
using Client.Views.Embedded;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TerminalScriptManager
    {
        public static Protocols.Xterm GetOpenedEmbeddedTerminal(Connection connection)
        {
            if (connection == null)
                return null;

            // Only SSHShell, Telnet, or External with SubMode 0 get past this check. For example,
            // External with SubMode 1 returns null.
            if (connection.ConnectionType != ConnectionType.SSHShell && connection.ConnectionType != ConnectionType.Telnet && (connection.ConnectionType != ConnectionType.External || connection.SubMode != 0))
                return null;

            IEmbeddedView embeddedView;

            if (EmbeddedViewManager.CurrentConnection != null && EmbeddedViewManager.CurrentConnection.ID == connection.ID)
            {
                embeddedView = EmbeddedViewManager.CurrentEmbeddedView;
            }
            else
            {
                TabPage tabPage = EmbeddedViewManager.Children.FirstOrDefault(c => c.Connection != null && c.Connection.ID == connection.ID);
                embeddedView = tabPage?.EmbeddedView;
            }

            // A view that does not implement IDaldevelTerminalView gives null, and so does the
            // case where no tab matches.
            if (embeddedView is IDaldevelTerminalView terminalView)
                return terminalView.Terminal;

            return null;
        }

        public static Protocols.Xterm GetOpenedEmbeddedTerminal(IBaseEmbeddedView embeddedView)
        {
            var typedEmbeddedView = embeddedView as BaseEmbeddedView;
            if (typedEmbeddedView == null)
                return null;

            if (typedEmbeddedView?.Connection == null)
                return null;

            // Unlike the connection overload, this overload rejects External connections whatever
            // their SubMode.
            if (typedEmbeddedView.Connection.ConnectionType != ConnectionType.SSHShell && typedEmbeddedView.Connection.ConnectionType != ConnectionType.Telnet)
                return null;

            if (typedEmbeddedView is EmbeddedSshTerminalView sshView)
                return sshView.Terminal;

            if (typedEmbeddedView is EmbeddedTelnetTerminalView telnetView)
                return telnetView.Terminal;

            return null;
        }
    }
}
