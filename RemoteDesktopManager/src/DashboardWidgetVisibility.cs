namespace Daldevel.RemoteDesktopManager
{
    public enum DashboardWidgetVisibility
    {
        None,
        Default,
        Unknown,
        Always,
        Inherited,
        Never,
        OnlyWhenNotZero,
        Visible,
        VisibleByDefault,
    }
}
