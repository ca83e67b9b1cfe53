namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectSessionGroup
    {
        None,
        Guest,
        Host,
        Unattended,
        UserSessions,
    }
}
