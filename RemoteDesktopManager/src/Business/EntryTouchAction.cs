/*
 * The type of IAppConfigOptions.EntryTouchAction, with Open as the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum EntryTouchAction
    {
        Open,
        Menu,
        None
    }
}
