namespace Daldevel.RemoteDesktopManager
{
    public enum WaykDenSource
    {
        Default,
        CentralDen,
        Custom,
        LocalDen,
        NotApplicable,
        WaykAPI,
        WaykDEN,
    }
}
