using System.Diagnostics;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The entry's own events around an open (its Events settings): before the connection a prompt the user can
    /// refuse, a command line or script file run through the shell (waited for), or a text copied to the clipboard;
    /// after it the same, then the typing macro when enabled. Values go through the entry's variables. Event kinds
    /// this system can't run (PowerShell, macro scripts, port knocking...) are logged and skipped.
    /// </summary>
    public class EventService : IEventService
    {
        public string ServiceName => "EventService";

        /// <summary>
        /// Logs the risky-events recommendation for an entry that runs code of its own (no dialog: the tree shows none).
        /// </summary>
        public void CheckEventSecurityWarning(Connection connection)
            => LogManager.LogInfo(connection.Name + ": " + MsgResources.SecurityWeakness_RiskyEventsRecommendation);

        /// <summary>
        /// An event that runs code: a command line, script file, PowerShell or macro script.
        /// </summary>
        public bool ContainsRiskyEvent(Connection connection)
        {
            var events = connection?.Events;
            return events != null && (IsRisky(events.BeforeConnectionEvent) || IsRisky(events.AfterConnectionEvent)
                                      || IsRisky(events.BeforeDisconnectionEvent) || IsRisky(events.AfterDisconnectionEvent));
        }

        public bool ExecuteOnAfterConnect(Connection connection, ConnectionEngine engine)
        {
            var events = connection.Events;
            var result = Execute(connection, events.AfterConnectionEvent, events.AfterConnectionPromptMessage, events.AfterConnectionCommandLine,
                events.AfterConnectionScriptFileName, events.AfterConnectionCopyToClipboard);
            if (events.AfterConnectionTypingMacroEnabled && !string.IsNullOrEmpty(events.AfterConnectionTypingMacro))
            {
                Kernel.SendKeyService.Send(events.AfterConnectionTypingMacro, events.AfterConnectionTypingMacroDelayValue, events.AfterConnectionTypingMacroCommandDelayValue, connection, false);
            }

            return result;
        }

        public bool ExecuteOnBeforeConnect(Connection connection, OpenSessionComment prompt)
        {
            var events = connection.Events;
            return Execute(connection, events.BeforeConnectionEvent, events.BeforeConnectionPromptMessage, events.BeforeConnectionCommandLine,
                events.BeforeConnectionScriptFileName, events.BeforeConnectionCopyToClipboard);
        }

        public bool ExecuteOnBeforeDisconnect(Connection connection)
        {
            // A view with no entry (a report's tab) has no events to run.
            if (connection == null)
            {
                return true;
            }

            var events = connection.Events;
            return Execute(connection, events.BeforeDisconnectionEvent, events.BeforeDisconnectionPromptMessage, events.BeforeDisconnectionCommandLine,
                events.BeforeDisconnectionScriptFileName, events.BeforeDisconnectionCopyToClipboard);
        }

        /// <summary>
        /// The entry's settings hold no init event.
        /// </summary>
        public bool ExecuteOnConnectionInit(Connection connection) => true;

        private static bool IsRisky(ConnectionEventType type)
            => type is ConnectionEventType.CommandLine or ConnectionEventType.Script or ConnectionEventType.PowerShell or ConnectionEventType.MacroScript;

        /// <summary>
        /// Runs one event; false when the user refuses the prompt or the command fails.
        /// </summary>
        private static bool Execute(Connection connection, ConnectionEventType type, string message, string commandLine, string scriptFileName, string clipboardText)
        {
            switch (type)
            {
                case ConnectionEventType.None:
                case ConnectionEventType.NoEvent:
                    return true;
                case ConnectionEventType.PromptMessage:
                    return string.IsNullOrEmpty(message) || Kernel.UIService.ShowYesNoQuestionMessage(VariableManager.ReplaceVariables(message, connection)) == DialogResult.Yes;
                case ConnectionEventType.CommandLine:
                    return Run(VariableManager.ReplaceVariables(commandLine, connection));
                case ConnectionEventType.Script:
                    return Run("\"" + VariableManager.ReplaceVariables(scriptFileName, connection).Replace("\"", "\\\"") + "\"");
                case ConnectionEventType.CopyToClipboard:
                    ClipboardManager.SetText(VariableManager.ReplaceVariables(clipboardText, connection));
                    return true;
                default:
                    LogManager.LogInfo(connection.Name + ": " + type + " events don't run on this system.");
                    return true;
            }
        }

        /// <summary>
        /// The command through /bin/sh, waited for; true when it exits with 0.
        /// </summary>
        private static bool Run(string command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return true;
            }

            var start = new ProcessStartInfo("/bin/sh") { UseShellExecute = false };
            start.ArgumentList.Add("-c");
            start.ArgumentList.Add(command);
            using var process = Process.Start(start);
            process.WaitForExit();
            return process.ExitCode == 0;
        }
    }
}
