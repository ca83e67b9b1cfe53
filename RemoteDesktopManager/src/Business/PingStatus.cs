/*
 * Three ping outcomes; Timeout is 0, so an unset status reads as a timeout.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PingStatus
    {
        Timeout,
        Success,
        Error
    }
}
