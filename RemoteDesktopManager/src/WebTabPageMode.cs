namespace Daldevel.RemoteDesktopManager
{
    public enum WebTabPageMode
    {
        Automatic,
    }
}
