namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The answer to the "configure version management" prompt after a database upgrade.
    /// </summary>
    public enum VersionManagementConfiguration
    {
        Automatic,
        Manual,
        SetToCurrent,
        CustomMinimalAndMaximalVersion,
        Disable,
        NoneOffline,
    }
}
