namespace Daldevel.RemoteDesktopManager.Business
{
    public enum HeartbeatScheduleMode
    {
        Custom,
    }
}
