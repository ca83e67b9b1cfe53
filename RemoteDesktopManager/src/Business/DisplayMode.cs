/*
 * Four display modes here, unlike the three-member DisplayMode one namespace up.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DisplayMode
    {
        Edit,
        Delete,
        New,
        View
    }

}
