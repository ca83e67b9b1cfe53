using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for sending key sequences to a session.
    /// </summary>
    static class SendKeyManager
    {
        /// <summary>
        /// Whether the password is included comes from the caller, the current data source context
        /// and the entry's AllowPasswordVariable, so all must allow it.
        /// </summary>
        internal static void Send(string sequence, int delay, int commandDelay, Connection connection, bool includePassword) => Kernel.SendKeyService.Send(sequence,
                                                                                                                                                        delay,
                                                                                                                                                        commandDelay,
                                                                                                                                                        connection,
                                                                                                                                                        includePassword && ConnectionManager.DataSource.Context.AllowSendKeyPassword && connection.AllowPasswordVariable);

        /// <summary>Types the clipboard text into the focused session.</summary>
        internal static void SendClipboard() => Kernel.SendKeyService.Send(ClipboardManager.GetText());

        /// <summary>
        /// Types the macros into the session's terminal view; the password only where the data source's context
        /// allows sending it too, as Send does.
        /// </summary>
        internal static void SendToTerminal(TerminalMacro[] terminalMacros, int delay, Connection connection, bool includePassword, IBaseEmbeddedView embeddedView = null)
            => Kernel.SendKeyService.SendToTerminal(terminalMacros, delay, connection, ConnectionManager.DataSource.Context.AllowSendKeyPassword && includePassword, embeddedView);

        /// <summary>
        /// As above, with the context of the engine's data source.
        /// </summary>
        internal static void SendToTerminal(ConnectionEngine engine, TerminalMacro[] terminalMacros, int delay, Connection connection, bool includePassword, IBaseEmbeddedView embeddedView = null)
            => Kernel.SendKeyService.SendToTerminal(terminalMacros, delay, connection, engine.DataSource.Context.AllowSendKeyPassword && includePassword, embeddedView);
    }
}
