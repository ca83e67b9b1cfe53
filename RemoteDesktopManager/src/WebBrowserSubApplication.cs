namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserSubApplication
    {
        Default,
    }
}
