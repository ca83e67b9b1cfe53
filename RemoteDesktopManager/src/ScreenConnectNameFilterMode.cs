namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectNameFilterMode
    {
        None,
    }
}
