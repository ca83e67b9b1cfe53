namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectUserDisplayName
    {
        Default,
        DisplayName,
    }
}
