/*
 * Severity of a warning state: Info is 0, Error is 1 and Warn is 2.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum WarningStateColor
    {
        Info,
        Error,
        Warn
    }
}
