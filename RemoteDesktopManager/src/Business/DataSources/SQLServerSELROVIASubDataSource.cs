using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class SQLServerSELROVIASubDataSource : SELROVIASubDataSource
{
    // Properties
    public override bool IsRemote => true;

    protected DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;

    // Methods
    public override void AddSELROVIA(Connection connection)
    {
        // Check if the user exists or the connection is saved
        if (Context?.User == null || connection?.RepositoryID == null)
            return;
        // Do not execute if server is unavailable
        if (DataSource.IsOffline)
            return;
        var mrs = GetMRUs();
        var item = new SELROVIAConnection(connection)
        {
            Date = DateTime.Now
        };
        var selrovia = mrs.FirstOrDefault(c => c.ID == item.ID);

        if (selrovia != null)
            mrs.Remove(selrovia);

        if (mrs.Count >= OptionManager.Options.SELROVIAMaxItem)
        {
            mrs = mrs.OrderBy(c => c.Date).ToList();
            mrs.RemoveRange(0, mrs.Count - OptionManager.Options.SELROVIAMaxItem + 1);
        }
        mrs.Add(item);

        mrs = mrs.OrderByDescending(c => c.Date).ToList();
        Context.UserSettings.SELROVIAConnectionArray = mrs.ToArray();        
        DataSourceManager.SaveUserSettings(EngineCurrencyManager.FromConnection(connection));
    }

    public override void ClearMRUs()
    {
        if (Context?.User == null)
            return;
        if (DataSource.IsOffline)
            return;
        Context.UserSettings.SELROVIAConnectionArray = null;
        DataSourceManager.SaveUserSettings(DataSource.Engine);
    }

    public override System.Collections.Generic.List<SELROVIAConnection> GetMRUs()
    {
        // Do not execute if there's no user
        if (Context?.User == null)
            return [];

        // Do not execute if server is unavailable, to avoid calling server when using SELROVIA for offline.
        return DataSource.IsOffline ? [] : (Context.UserSettings.SELROVIAConnectionArray ?? Array.Empty<SELROVIAConnection>()).OrderByDescending(c => c.Date).ToList();
    }
}
