namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where an existing-session VPN finds the session it reuses: the session its ID names (optionally suspending the
    /// old one), or the private vault entry its search string names.
    /// </summary>
    public enum ExistingSessionSourceMode
    {
        PreviousSession,
        PreviousSessionSuspendOld,
        NamedAccount,
    }
}
