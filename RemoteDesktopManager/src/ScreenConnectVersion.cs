namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectVersion
    {
        Default,
        Unknown,
        Inherit,
        v1,
        V5,
        Version15only,
    }
}
