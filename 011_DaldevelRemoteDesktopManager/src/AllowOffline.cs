namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum AllowOffline
    {
        Default,
        True,
        False,
        Inherited
    }
}
