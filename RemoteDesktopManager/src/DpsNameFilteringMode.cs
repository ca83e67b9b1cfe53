namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a credential entry's name filter matches the names of the entries listed from the server.
    /// </summary>
    public enum DpsNameFilteringMode
    {
        StartsWith,
        Contains,
        Exact,
    }
}
