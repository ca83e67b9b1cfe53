/*
 * Lists the possible outcomes of an SSH connection: the error kinds, then CONNECTED and
 * DISCONNECTED, numbered from 0 in declaration order.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SshConnectionEvent
    {
        FATAL_ERROR,
        OUT_OF_MEMORY_ERROR,
        TUNNEL_ERROR,
        CONNECTION_ERROR,
        SERVER_KEY_CHANGED,
        SERVER_KEY_FOUND_OTHER,
        SERVER_NOT_KNOWN,
        SERVER_FILE_NOT_FOUND,
        SERVER_ERROR,
        PASSWORD_AUTHENTICATION_DENIED,
        KEY_FILE_NOT_FOUND_OR_DENIED,
        CHANNEL_ERROR,
        CHANNEL_RESIZE_ERROR,
        /// <summary>
        /// Because X11_ERROR is 13 here, CONNECTED is 14, whereas Connected is 13 in
        /// SshTerminalConnectionEventCode.
        /// </summary>
        X11_ERROR,
        CONNECTED,
        DISCONNECTED,
    }
}
