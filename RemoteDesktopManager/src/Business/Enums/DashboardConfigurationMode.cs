namespace Daldevel.RemoteDesktopManager.Business.Enums
{
    /// <summary>
    /// The dashboard a data source sets for its users (DataSourceSettings.DashboardConfigurationMode):
    /// not configured, a warning when the user's choice differs, or locked by the server; and which
    /// dashboard it is (only the dashboard, organised entries, or the session tabs).
    /// </summary>
    public enum DashboardConfigurationMode
    {
        NotConfigured,
        WarnIfLockedByServer,
        LockedByServer,
        OnlyDashboard,
        OrganizeConnections,
        SessionTabs,
    }
}
