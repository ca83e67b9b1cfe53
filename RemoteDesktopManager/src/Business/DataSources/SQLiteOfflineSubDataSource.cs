/*
 * Keeps offline data on load, because ClearOfflineOnLoad is always false.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class SQLiteOfflineSubDataSource : OfflineSubDataSource
{
    // Properties
    public override bool ClearOfflineOnLoad => false;
}
