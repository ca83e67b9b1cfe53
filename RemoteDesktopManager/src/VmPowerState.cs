namespace Daldevel.RemoteDesktopManager
{
    public enum VmPowerState
    {
        POWERED_OFF,
        POWERED_ON,
        SUSPENDED,
    }
}
