/*
 * Dual-control states. AccessNotNeeded is explicitly 0, so an unset field reads as
 * AccessNotNeeded, and the later members follow as 1 to 5.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DualControlStatus
    {
        AccessNotNeeded = 0,
        Confirmed,
        Expired,
        Rejected,
        RequestNeeded,
        Waiting
    };
}
