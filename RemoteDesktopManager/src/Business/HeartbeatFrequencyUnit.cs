namespace Daldevel.RemoteDesktopManager
{
    public enum HeartbeatFrequencyUnit
    {
        Day,
        Hour,
        Minute,
    }
}
