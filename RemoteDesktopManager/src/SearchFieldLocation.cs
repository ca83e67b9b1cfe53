namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the connection filter field stands: above or below the navigation tabs, in the main
    /// window's toolbar, or nowhere.
    /// </summary>
    public enum SearchFieldLocation
    {
        Top,
        Bottom,
        MainWindow,
        NavigationPaneHidden,
    }
}
