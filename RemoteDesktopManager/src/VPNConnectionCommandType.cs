namespace Daldevel.RemoteDesktopManager
{
    public enum VPNConnectionCommandType
    {
        AdminShell,
        Delay,
        NonAdminShell,
        Route,
    }
}
