using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for sending key sequences to a session.
    /// </summary>
    static class SendKeyManager
    {
        /// <summary>
        /// Whether the password is included comes from the current data source context together
        /// with the entry's AllowPasswordVariable, so both must allow it.
        /// </summary>
        internal static void Send(string sequence, int delay, int commandDelay, Connection connection, bool includePassword) => Kernel.SendKeyService.Send(sequence,
                                                                                                                                                        delay,
                                                                                                                                                        commandDelay,
                                                                                                                                                        connection,
                                                                                                                                                        ConnectionManager.DataSource.Context.AllowSendKeyPassword && connection.AllowPasswordVariable);

        /// <summary>Types the clipboard text into the focused session.</summary>
        internal static void SendClipboard() => Kernel.SendKeyService.Send(ClipboardManager.GetText());
    }
}
