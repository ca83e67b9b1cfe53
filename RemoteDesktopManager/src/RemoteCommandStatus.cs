/*
 * Remote command outcomes: Unknown 0, Error 1, Success 2.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteCommandStatus
    {
        Unknown = 0,
        Error,
        Success
    }
}
