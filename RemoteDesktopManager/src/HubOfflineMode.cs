namespace Daldevel.RemoteDesktopManager
{
    public enum HubOfflineMode
    {
        AutoDetect,
        Disabled,
        Enabled,
        Forced,
    }
}
