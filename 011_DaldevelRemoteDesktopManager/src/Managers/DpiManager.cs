namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The screen's density as the front end reports it at start; until it does, the screen counts as standard.
    /// </summary>
    public static class DpiManager
    {
        public static bool IsHDPI { get; set; }
    }
}
