namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Whether the application runs as the launcher edition, which opens entries from another tool
    /// and skips the credential entry's own actions. This program starts as the full application, so
    /// the flag stays off unless its start sets it.
    /// </summary>
    public static class LauncherManager
    {
        public static bool IsLauncher { get; set; }
    }
}
