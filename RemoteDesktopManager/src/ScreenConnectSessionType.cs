namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectSessionType
    {
        Access,
        Code,
        Existing,
        New,
        Support,
    }
}
