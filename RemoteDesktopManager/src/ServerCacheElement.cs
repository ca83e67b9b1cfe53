namespace Daldevel.RemoteDesktopManager
{
    public enum ServerCacheElement
    {
        Rdms,
    }
}
