namespace Daldevel.RemoteDesktopManager
{
    public enum SyncHostType
    {
        IPv4,
        IPv6,
        Primary,
    }
}
