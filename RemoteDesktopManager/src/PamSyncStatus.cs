namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether a PAM account's password is known to match the target system, as its last heartbeat
    /// found it.
    /// </summary>
    public enum PamSyncStatus
    {
        NotConfigured,
        NotSupported,
        InSync,
        FailedToSync,
    }
}
