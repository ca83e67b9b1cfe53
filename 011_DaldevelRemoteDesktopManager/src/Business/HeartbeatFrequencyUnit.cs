namespace Daldevel.RemoteDesktopManager.Business
{
    public enum HeartbeatFrequencyUnit
    {
        Day,
        Hour,
        Minute,
    }
}
