/*
 * Event codes for SSH terminal and Telnet connections. Both enums number implicitly from 0, so
 * Connected is 13 and TceConnected is 1.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SshTerminalConnectionEventCode
    {
        FatalError,
        OutOfMemoryError,
        TunnelError,
        ConnectionError,
        ServerKeyChanged,
        ServerKeyFoundOther,
        ServerNotKnown,
        ServerFileNotFound,
        ServerError,
        PasswordAuthenticationDenied,
        KeyFileNotFoundOrDenied,
        ChannelError,
        ChannelResizeError,
        Connected,
        Disconnected
    }

    public enum TelnetConnectionEventCode
    {
        TceFatalError,
        TceConnected,
        TceDisconnected
    }
}
