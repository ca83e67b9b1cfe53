/*
 * Pointer sizing choices for sessions, with DontResize as the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum SessionPointerSizeMode
    {
        DontResize,
        UseRemote,
        ResizeWhenZooming
    }
}
