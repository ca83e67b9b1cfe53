/*
 * Exposes the user name that an online drive connection data source holds.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IDaldevelOnlineDriveConnectionDataSource
    {
        string UserName { get; }
    }
}
