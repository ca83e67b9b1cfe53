namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// How the closing of a session of a kind is logged: not at all, when its view closes, when the user
    /// ends it, when its process exits, or undetermined (the user chooses).
    /// </summary>
    public enum ConnectionLogCloseMode
    {
        None,
        OnClose,
        OnManualExit,
        Process,
        Undetermined,
        Off = None,
        Disable = None,
        Always = OnClose,
        Allowed = OnClose,
        Checked = OnClose,
        Logging = OnClose,
        KeepOpenAlways = OnManualExit,
        WarningIfDataNotting = OnManualExit,
        LogCloseExternal = Process,
        Choice = Undetermined,
    }
}
