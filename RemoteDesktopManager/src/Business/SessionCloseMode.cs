/*
 * Three session close modes, with Close as the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SessionCloseMode
    {
        Close,
        Reconnect,
        Logoff,
    }
}
