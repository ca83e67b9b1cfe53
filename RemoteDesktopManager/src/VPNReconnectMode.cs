namespace Daldevel.RemoteDesktopManager
{
    public enum VPNReconnectMode
    {
        Default,
    }
}
