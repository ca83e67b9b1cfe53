namespace Daldevel.RemoteDesktopManager
{
    public enum KeePassMode
    {
        Database,
        Direct,
        Plugin,
        SSO,
    }
}
