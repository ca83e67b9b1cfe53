namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VPNConnectionWaitType
    {
        Default,
        AdapterNotMonitored,
        Batch,
        Time,
    }
}
