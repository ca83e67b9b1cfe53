namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a support message is about, when the application opens the form for a given reason (a revoked
    /// licence to be processed); none when the user writes of their own accord.
    /// </summary>
    public enum SupportMessageSubject
    {
        NoSubject,
        ProcessRevokedLicense,
    }
}
