/*
 * UI theme choices on Linux; Classic takes the next implicit value, 4.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum LinuxUITheme
    {
        Light = 0,
        Dark = 1,
        System = 2,
        SystemDark = 3,
        Classic,
    }
}
