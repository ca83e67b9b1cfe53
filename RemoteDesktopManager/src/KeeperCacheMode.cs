namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperCacheMode
    {
        Zip,
    }
}
