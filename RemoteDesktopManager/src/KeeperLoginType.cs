namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperLoginType
    {
        Default,
        Enterprise,
        Persistent,
        Sso,
        Standard,
    }
}
