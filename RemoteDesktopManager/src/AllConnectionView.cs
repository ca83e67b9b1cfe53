/*
 * Declares seven view choices, from List at 0 to DynamicTreeView at 6.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AllConnectionView
    {
        List,
        Tile,
        Details,
        TreeView,
        Large,
        MobileView,
        DynamicTreeView
    }
}
