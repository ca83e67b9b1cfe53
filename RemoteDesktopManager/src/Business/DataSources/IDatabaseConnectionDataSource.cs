/*
 * Exposes the security settings carried by a database connection data source, as a
 * SecuritySubDataSource.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IDatabaseConnectionDataSource
    {
        SecuritySubDataSource Security { get; }
    }
}
