using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The log-off state as the PAM trees read it on the data source's context. This version keeps
    /// the flag on ConnectionManager, set while the current data source is logged off and refreshed.
    /// </summary>
    internal static class ContextSubDataSourceLogOff
    {
        extension(ContextSubDataSource context)
        {
            public bool IsInLogOffState => ConnectionManager.IsInLogOffState;
        }
    }
}
