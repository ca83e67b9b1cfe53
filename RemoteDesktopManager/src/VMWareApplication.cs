namespace Daldevel.RemoteDesktopManager
{
    public enum VMWareApplication
    {
        VMPlayer,
    }
}
