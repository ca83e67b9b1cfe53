/*
 * Reports progress for a named migration step, and carries the exception when one occurred.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public struct DataSourceMigratorProgress
{
    #region Properties

    public Exception Exception { get; set; }
    public string Name { get; set; }
    public int Progress { get; set; }

    #endregion
}
