namespace Daldevel.RemoteDesktopManager
{
    [System.Flags]
    public enum SaveRoleElement
    {
        None = 0,
        All = 1,
        UserRepository = 2,
    }
}
