namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The system-wide hotkeys the Hotkeys preferences pane edits (show or hide all windows, the
    /// quick find window).
    /// </summary>
    public static class HotkeyManager
    {
        /// <summary>
        /// Registers the global hotkeys again from the edited values, after the pane closes. This
        /// version keeps no hotkey among its options and the build has no system hotkey service
        /// (macOS's event hotkeys), so there is nothing to register and the call changes nothing.
        /// </summary>
        public static void ReinitializeGlobalHotkeys()
        {
        }
    }
}
