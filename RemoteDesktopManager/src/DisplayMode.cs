/*
 * Three display modes; a separate four-member DisplayMode exists in Business.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum DisplayMode
    {
        Edit,
        New,
        View
    }
}
