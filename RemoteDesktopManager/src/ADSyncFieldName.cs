namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The entry values an Active Directory synchronizer fills.
    /// </summary>
    public enum ADSyncFieldName
    {
        SessionName,
        SessionHost,
        SessionGroup,
        SessionDescription,
    }
}
