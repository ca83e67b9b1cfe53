namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityDashboardSortOrder
    {
        Name,
        Score,
        ScoreDescending,
        Severity,
        Category,
        SeverityDescending,
    }
}
