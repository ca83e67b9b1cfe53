namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PamCheckoutDurationMode
    {
        None,
        Default,
        Basic,
        Advanced,
        Automatic,
        Custom,
        Duration,
        FixedDuration,
        FromNow,
        SpecifyDuration,
        SpecifyStartEndTime,
        TimeFrame,
    }
}
