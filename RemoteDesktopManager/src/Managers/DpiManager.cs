namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The screen's density as the front end reports it at start; until it does, the screen counts as standard.
    /// </summary>
    public static class DpiManager
    {
        public static bool IsHDPI { get; set; }

        /// <summary>
        /// A size in standard pixels, in the screen's pixels: a high-density screen counts double.
        /// </summary>
        public static int ScaleSize(int size) => IsHDPI ? size * 2 : size;
    }
}
