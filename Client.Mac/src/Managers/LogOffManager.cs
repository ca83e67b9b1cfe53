/*
 * Logs off open remote sessions, either for a whole set of connections or for a single one. LogOff
 * keeps only the opened connections of the RDP-configured type and asks one shared confirmation,
 * unless the options turn confirmations off. It then calls LogOffConnection with prompts
 * suppressed, so the user is not asked again for each session. Per connection, the log-off method
 * comes from the connection or, when that is Default, from the global options. An agent log-off on
 * jump views is tried before the macro.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Windows.Forms;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Properties;

    public class LogOffManager
    {
        /// <summary>
        /// Does nothing when none of the given connections is currently opened as an RDP-configured
        /// session.
        /// </summary>
        public static void LogOff(Connection[] connections)
        {
            var connectionsToDisconnect =
                OpenedConnectionManager.GetOpenedConnectionsFromConnections(connections,
                    ConnectionType.RDPConfigured);

            if (connectionsToDisconnect.Length == 0)
                return;
            
            if (!OptionManager.Options.DisableLogoffConfirmationMessage)
            {
                // One session names its host user; with more sessions the count replaces it, so
                // three sessions use the LogOffFromXSessions text with 3.
                var warningMessage = string.Format(MsgResources.LogOffX, connectionsToDisconnect[0].ConnectionResult.Connection.HostUserName);

                if (connectionsToDisconnect.Length > 1)
                    warningMessage = string.Format(MsgResources.LogOffFromXSessions, connectionsToDisconnect.Length);

                if (UIService.ShowYesNoQuestionMessage(warningMessage) == DialogResult.No)
                    return;
            }

            foreach (var connectionWatcher in connectionsToDisconnect)
            {
                // True skips the per-connection prompt, because the single confirmation above
                // already covered every session.
                LogOffConnection(connectionWatcher.ConnectionResult.Connection, true);
            }
        }

        public static void LogOffConnection(Connection connection)
        {
            // This overload may prompt, unless the options disable log-off confirmations.
            LogOffConnection(connection, false);
        }
        
        public static void LogOffConnection(Connection connection, bool forceDisableMessage)
        {
            if (connection == null)
                return;
            
            if (!forceDisableMessage)
            {
                if (!OptionManager.Options.DisableLogoffConfirmationMessage)
                {
                    if (UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.LogOffX, connection.HostUserName)) ==
                        DialogResult.No)
                        return;
                }
            }

            // Without an embedded view for this connection there is no open session to act on, so
            // the call silently ends.
            var embeddedView = EmbeddedViewManager.GetEmbeddedView(connection) as BaseEmbeddedViewController;

            if (embeddedView == null)
                return;

            var logoffMode = connection.RDP.RDPLogOffMethod;

            // Default defers to the global option, so connection settings override the
            // application-wide choice.
            if (logoffMode == RDPLogOffMethod.Default)
            {
                logoffMode = OptionManager.Options.RDPLogOffMethod;
            }
            
            var controller = embeddedView as IJumpView;
            if (controller != null)
            {
                // Automatic tries the agent first. Server uses only the agent, so with no agent
                // available Server does nothing.
                if (logoffMode == RDPLogOffMethod.Server || logoffMode == RDPLogOffMethod.Automatic)
                {
                    if (controller.IsAgentLogOffAvailable)
                    {
                        controller.LogOff();
                        // Returning here keeps the macro from also running after a successful
                        // agent log-off.
                        return;
                    }
                }
            }

            // Covers Macro, and also Automatic when the view is not a jump view or its agent
            // log-off is unavailable.
            if (logoffMode == RDPLogOffMethod.Macro || logoffMode == RDPLogOffMethod.Automatic)
            {
                embeddedView.LogOffMacro();
            }
        }
    }
}
