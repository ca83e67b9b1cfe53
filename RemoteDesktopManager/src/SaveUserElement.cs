namespace Daldevel.RemoteDesktopManager
{
    public enum SaveUserElement
    {
        All,
        Roles,
        Serials,
        User,
    }
}
