namespace Daldevel.RemoteDesktopManager
{
    public enum PamCheckInActionMode
    {
        Default,
        Custom,
    }
}
