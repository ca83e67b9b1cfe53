/*
 * Logs off opened RDP sessions. LogOff narrows a set of connections to their opened RDP watchers,
 * asks once for confirmation, then calls the two-argument LogOffConnection for each with the
 * prompt suppressed. The single-connection overloads ask on their own unless told not to. Every
 * LogOffConnection overload resolves the connection's log-off method, replacing Default with the
 * global option, then tries the jump view's agent log-off before falling back to the view's
 * log-off macro.
 */
using Client.Forms;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogOffManager
    {
        #region Static Method

        /// <summary>
        /// Returns without prompting when none of the given connections has an opened RDP watcher.
        /// Otherwise it asks a single question covering all of them before logging any off.
        /// </summary>
        public static void LogOff(Connection[] connections)
        {
            var connectionWatchers = OpenedConnectionManager.GetOpenedConnectionsFromConnections(connections, ConnectionType.RDPConfigured);

            //if no opened connections for given sessions, abort
            if (connectionWatchers.Length == 0)
                return;

            //Not show confirmation message if the option is enabled
            if (!OptionManager.Options.DisableLogoffConfirmationMessage)
            {
                // The single-session text names the first watcher's host user. With three watchers
                // it is replaced by the count form, LogOffFromXSessions formatted with 3.
                string msg = string.Format(MsgResources.LogOffX, connectionWatchers[0].ConnectionResult.Connection.HostUserName);
                if (connectionWatchers.Length > 1)
                    msg = string.Format(MsgResources.LogOffFromXSessions, connectionWatchers.Length);

                if (UIService.ShowYesNoQuestionMessage(msg) == System.Windows.Forms.DialogResult.No)
                    return;
            }

            //All opened connections are logged off
            foreach (ConnectionWatcher connectionWatcher in connectionWatchers)
            {
                // Passing true skips the per-connection prompt, because the user already answered
                // above or the option disabled prompts.
                LogOffConnection(connectionWatcher.ConnectionResult.Connection, true);
            }
        }

        public static void LogOffConnection(Connection connection)
        {
            LogOffConnection(connection, false);
        }
        /// <summary>
        /// Logoff a connection by sending the corresponding key combination if supported
        /// </summary>
        /// <param name="connection">the connection that needs to be logged out</param>
        /// <param name="forceDisableMessage">Force the message to be disabled</param>
        public static void LogOffConnection(Connection connection, bool forceDisableMessage, BaseEmbeddedView view)
        {
            if (connection == null)
                return;

            if (!forceDisableMessage && !OptionManager.Options.DisableLogoffConfirmationMessage)
            {
                string msg = string.Format(MsgResources.LogOffX, connection.HostUserName);

                if (UIService.ShowYesNoQuestionMessage(msg) == System.Windows.Forms.DialogResult.No)
                    return;
            }

            var logoffMethod = connection.RDP.RDPLogOffMethod;

            if (logoffMethod == RDPLogOffMethod.Default)
            {
                logoffMethod = OptionManager.Options.RDPLogOffMethod;
            }

            if (view is IJumpView jumpView)
            {
                // Automatic and Server both prefer the agent log-off, but only when the view is a
                // jump view that reports it available. A Server method that cannot use the agent
                // falls through, does not match the macro branch, and does nothing.
                if ((logoffMethod == RDPLogOffMethod.Automatic || logoffMethod == RDPLogOffMethod.Server) && jumpView.IsAgentLogOffAvailable)
                {
                    jumpView.LogOff();
                    return;
                }
            }

            // Reached with Automatic when no agent log-off was used, or with Macro. Any other
            // resolved method leaves the session untouched. The supplied view is called directly
            // here.
            if (logoffMethod == RDPLogOffMethod.Automatic || logoffMethod == RDPLogOffMethod.Macro)
            {
                view.LogOffMacro();
                return;
            }
        }

        public static void LogOffConnection(Connection connection, bool forceDisableMessage)
        {
            if (connection == null)
                return;

            if (!forceDisableMessage && !OptionManager.Options.DisableLogoffConfirmationMessage)
            {
                string msg = string.Format(MsgResources.LogOffX, connection.HostUserName);

                if (UIService.ShowYesNoQuestionMessage(msg) == System.Windows.Forms.DialogResult.No)
                    return;
            }


            // Unlike the three-argument overload, this one looks the view up from the connection.
            // A lookup that yields no BaseEmbeddedView leaves it null; the jump-view test then
            // rejects it and the conditional call at the macro step skips it.
            var embeddedView = Kernel.EmbeddedViewService.GetEmbeddedView(connection) as BaseEmbeddedView;

            var logoffMethod = connection.RDP.RDPLogOffMethod;

            // A per-connection Default defers to the global option, so Default with a global Macro
            // setting takes the macro path below.
            if (logoffMethod == RDPLogOffMethod.Default)
            {
                logoffMethod = OptionManager.Options.RDPLogOffMethod;
            }

            if (embeddedView is IJumpView jumpView)
            {
                if ((logoffMethod == RDPLogOffMethod.Automatic || logoffMethod == RDPLogOffMethod.Server) && jumpView.IsAgentLogOffAvailable)
                {
                    jumpView.LogOff();
                    return;
                }
            }

            if (logoffMethod == RDPLogOffMethod.Automatic || logoffMethod == RDPLogOffMethod.Macro)
            {
                embeddedView?.LogOffMacro();
                return;
            }
        }

        #endregion
    }
}
