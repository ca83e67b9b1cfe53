/*
 * Adds nothing to DatabaseHandbookSubDataSource; it differs only by type.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
    public class SQLServerHandbookSubDataSource : DatabaseHandbookSubDataSource
    {
    }
}
