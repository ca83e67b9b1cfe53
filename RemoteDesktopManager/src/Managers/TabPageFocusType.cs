namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The tab an automatic open focuses: none, the dashboard, or a tab named by the caller.
    /// </summary>
    public enum TabPageFocusType
    {
        None,
        Dashboard,
        Custom
    }
}
