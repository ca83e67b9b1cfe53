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

        // The GTK views' names for the same modes (their switches draw the same overlays).
        All = AllShortcuts,
        Always = AllShortcuts,
        AllChildrenOnly = OnlyShortcutRoot,
        Children = OnlyShortcutRoot,
    }
}
