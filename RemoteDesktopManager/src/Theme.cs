/*
 * Application themes. Black has no explicit value and follows Dark as 2.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum Theme
    {
        Light = 0,
        Dark = 1,
        Black,
    }
}
