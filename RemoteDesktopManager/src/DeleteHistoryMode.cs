namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which entries' history a DeleteHistoryFilter purges: up to its date, only entries never deleted
    /// since, or everything since the last export.
    /// </summary>
    public enum DeleteHistoryMode
    {
        DeleteBefore,
        SinceLastDeleted,
        AllSinceExportDate,
    }
}
