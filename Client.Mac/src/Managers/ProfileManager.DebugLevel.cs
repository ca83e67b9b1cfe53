namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ProfileManager
    {
        /// <summary>
        /// Logs only when the options' debug level includes the given level (from the 021 copy).
        /// </summary>
        public static void LogDebug(string text, DebugLevel level)
        {
            if (!OptionManager.Options.IsDebugLevel(level)) return;
            LogDebug(text);
        }
    }
}
