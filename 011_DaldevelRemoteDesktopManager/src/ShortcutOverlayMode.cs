namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which shortcut entries show the shortcut overlay.
    /// </summary>
    public enum ShortcutOverlayMode
    {
        /// <summary>
        /// Every shortcut (the default).
        /// </summary>
        AllShortcuts,
        OnlyShortcutRoot,
        None,
    }
}
