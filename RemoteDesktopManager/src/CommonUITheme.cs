namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The theme the user picked for the application; System follows the desktop's.
    /// </summary>
    public enum CommonUITheme
    {
        System = 0,
        Light,
        Dark,
    }
}
