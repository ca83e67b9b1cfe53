/*
 * Names SSH terminal connection events, numbered 0 to 14 in declaration order. They follow
 * SshConnectionEvent's order but have no X11 member, so their numeric values differ from Connected
 * onward.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// SSH terminal connection event code.
    /// </summary>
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
        Disconnected,
    }
}
