namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// The kind of card a dashboard widget renders as.
    /// </summary>
    public enum DashboardWidgetType
    {
        Counter,
        List,
        Graph,
    }
}
