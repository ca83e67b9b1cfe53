/*
 * Three data source edit modes: New, NewNoRefresh and Edit take values 0, 1 and 2.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceEditMode
    {
        New,
        NewNoRefresh,
        Edit
    }
}
