namespace Daldevel.RemoteDesktopManager
{
    public enum BitwardenHostMode
    {
        Default = 0,
        Custom = 1,
    }
}
