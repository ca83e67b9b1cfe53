namespace Daldevel.RemoteDesktopManager
{
    public enum SplashtopRegion
    {
        Default,
        Europe,
        US,
    }
}
