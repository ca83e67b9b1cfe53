/*
 * Logs off opened remote desktop sessions: the batch entry point finds the opened Jump-type
 * sessions behind the given connections, confirms once, then logs each off without further
 * prompts. The per-connection overloads resolve the log-off method, using the connection's own
 * setting unless it is Untouched, in which case the global option applies. A jump view whose agent
 * log-off is available uses it for the Tshutdown methods; otherwise the view's macro runs for the
 * macro methods. One overload takes the view from the caller, the other looks it up through
 * EmbeddedViewService.
 */
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public class LogOffManager
    {
        public static void LogOff(Connection[] connections)
        {
            var connectionWatchers = OpenedConnectionManager.GetOpenedConnectionsFromConnections(connections, ConnectionType.Jump);

            // With no opened sessions, nothing happens and no question is shown.
            if (connectionWatchers.Length == 0) return;

            if (!OptionManager.Options.DisableLogoffConfirmationMessage)
            {
                // The message names the host user for a single session; with several, it is
                // replaced by a count, so three sessions give the count-based text.
                var ret = string.Format(MsgResources.LogOffX, connectionWatchers[0].ConnectionResult.Connection.HostUserName);
                if (connectionWatchers.Length > 1)
                    ret = string.Format(MsgResources.LogOffFromXSessions, connectionWatchers.Length);
                if (UIService.ShowYesNoQuestionMessage(ret) == DialogResult.No)
                    return;
            }

            foreach (var connectionWatcher in connectionWatchers)
            {
                // Passing true skips the per-connection question, since the batch was already
                // confirmed or confirmation is disabled.
                LogOffConnection(connectionWatcher.ConnectionResult.Connection, true);
            }
        }

        public static void LogOffConnection(Connection connection)
        {
            LogOffConnection(connection, false);
        }

        /// <summary>
        /// Same decision as the two-argument overload, but acts on the view supplied by the caller
        /// instead of looking one up.
        /// </summary>
        public static void LogOffConnection(Connection connection, bool forceDisableMessage, BaseEmbeddedView view)
        {
            if (connection == null) return;

            if (!forceDisableMessage && !OptionManager.Options.DisableLogoffConfirmationMessage && UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.LogOffX, connection.HostUserName)) == DialogResult.No)
            {
                return;
            }

            var method = connection.RDP.RDPLogOffMethod;
            // Untouched means the connection defers to the global log-off method option.
            if (method == RDPLogOffMethod.Untouched)
                method = OptionManager.Options.RDPLogOffMethod;

            var jumpView = view as IJumpView;
            if (jumpView != null)
            {
                // Agent log-off is used only when the view is a jump view reporting it available;
                // for UseTshutdownAndMacro an unavailable agent falls through to the macro below.
                if ((method == RDPLogOffMethod.UseTshutdown || method == RDPLogOffMethod.UseTshutdownAndMacro) &&
                    jumpView.IsAgentLogOffAvailable)
                {
                    jumpView.LogOff();
                    return;
                }
            }

            // Any other resolved method, or UseTshutdown without an available agent, leaves the
            // session untouched.
            if ((method == RDPLogOffMethod.UseMacro || method == RDPLogOffMethod.UseTshutdownAndMacro))
            {
                view.LogOffMacro();
                return;
            }
        }

        public static void LogOffConnection(Connection connection, bool forceDisableMessage)
        {
            if (connection == null) return;

            if (!forceDisableMessage && !OptionManager.Options.DisableLogoffConfirmationMessage && UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.LogOffX, connection.HostUserName)) == DialogResult.No)
            {
                return;
            }

            
            // Returns silently unless the connection has an embedded view of type
            // BaseEmbeddedView.
            var view = Kernel.EmbeddedViewService.GetEmbeddedView(connection) as BaseEmbeddedView;
            if (view == null) return;

            var method = connection.RDP.RDPLogOffMethod;
            if (method == RDPLogOffMethod.Untouched)
                method = OptionManager.Options.RDPLogOffMethod;

            var jumpView = view as IJumpView;
            if (jumpView != null)
            {
                if ((method == RDPLogOffMethod.UseTshutdown || method == RDPLogOffMethod.UseTshutdownAndMacro) &&
                    jumpView.IsAgentLogOffAvailable)
                {
                    jumpView.LogOff();
                    return;
                }
            }

            if ((method == RDPLogOffMethod.UseMacro || method == RDPLogOffMethod.UseTshutdownAndMacro))
            {
                view.LogOffMacro();
                return;
            }
        }
    }
}
