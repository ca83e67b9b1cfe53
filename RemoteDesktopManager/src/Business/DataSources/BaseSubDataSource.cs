/*
 * Holds the owning connection data source in a settable Parent property.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class BaseSubDataSource
{
    // Auto Properties
    public BaseConnectionDataSource Parent { get; set; }
}
