/*
 * Window states numbered 0 to 4; FullScreen shares Fullscreen's value, 3.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum LinuxFormWindowState
    {
        Normal,
        Minimized,
        Maximized,
        Fullscreen,
        Iconified,
        FullScreen = Fullscreen,
    }
}
