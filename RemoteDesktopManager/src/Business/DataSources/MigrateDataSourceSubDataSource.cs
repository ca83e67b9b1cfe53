/*
 * Supplies overridable migration defaults: no destination data source types are supported, and
 * Migrate does nothing.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class MigrateDataSourceSubDataSource : SubDataSource
{
    public virtual DataSourceType[] SupportedDestinationDataSourceTypes => [];

    public virtual void Migrate()
    {
        
    }
}
