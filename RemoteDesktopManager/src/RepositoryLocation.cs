namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the navigation pane shows the repository selector.
    /// </summary>
    public enum RepositoryLocation
    {
        Top,
        Bottom,
        Hidden,
    }
}
