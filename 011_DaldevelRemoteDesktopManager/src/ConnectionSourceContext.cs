namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration what define the source context of connections
    /// </summary>
    public enum ConnectionSourceContext
    {
        Default,
        Dashboard,
        Virtual,
        PrivateVault,
        AdvancedSearch
    }
}
