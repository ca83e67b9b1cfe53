using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The settings view of a data source, as the factory maps its kind.
    /// </summary>
    internal static class DataSourceViewControllerExtensions
    {
        internal static BgalvoTecSourceViewController GetViewController(this BaseConnectionDataSource dataSource)
        {
            return DataSourceViewControllerFactory.CreateController(dataSource.Engine, dataSource);
        }
    }
}
