/*
 * Wraps a connection data source that has no dedicated model by storing the given data source in
 * the base class field.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds;

public class UnsupportedConnectionDataSourceModel : BaseConnectionDataSourceModel
{
    public UnsupportedConnectionDataSourceModel(ConnectionEngine engine, BaseConnectionDataSource dataSource)
    {
        this.baseConnectionDataSource = dataSource;
    }
}
