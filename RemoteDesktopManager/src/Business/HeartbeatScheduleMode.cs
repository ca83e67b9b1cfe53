namespace Daldevel.RemoteDesktopManager
{
    public enum HeartbeatScheduleMode
    {
        Default,
        Disabled,
        Custom,
    }
}
