/*
 * Finds the terminal object of an already opened session for a connection. It serves SSH shell and
 * tunnel connections, and Putty connections whose SubMode is 0. It returns null for other types,
 * when no matching view is open, or when the view is not a terminal view controller.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Linq;

    using Foundation;

    using AppKit;

    using Protocols;

    using Daldevel.Macro;

    using Business;
    using Business.Macros;

    using Daldevel.RemoteDesktopManager.Forms;

    public static class TerminalScriptManager
    {
        public static IDaldevelTerminal GetOpenedEmbeddedTerminal(Connection connection)
        {
            if (connection == null)
                return null;

            switch (connection.ConnectionType)
            {
                case ConnectionType.SSHShell:
                case ConnectionType.SSHTunnel:
                    break;
                case ConnectionType.Putty:
                    // Any nonzero Putty SubMode is treated as having no embedded terminal.
                    if (connection.SubMode != 0)
                        return null;
                    break;
                default:
                    return null;
            }

            // The current view is used directly when its connection ID matches. Otherwise the
            // first child with the same ID is taken, or null when there is none.
            var embeddedView = EmbeddedViewManager.CurrentConnection != null && EmbeddedViewManager.CurrentConnection.ID == connection.ID ? EmbeddedViewManager.CurrentEmbeddedView : EmbeddedViewManager.Children.FirstOrDefault(cad => cad.Connection != null && cad.Connection.ID == connection.ID)?.EmbeddedView;

            if (!(embeddedView is IDaldevelTerminalViewController daldevelTerminalViewController))
                return null;

            return daldevelTerminalViewController.Terminal;
        }
    }
}
