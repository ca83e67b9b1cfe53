namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectConnectionType
    {
        Browser,
        ConnectToMachine,
        Guest,
        Host,
        Sessions,
    }
}
