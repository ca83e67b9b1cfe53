namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which kind of security principal a permission list shows. Several names stand for the same
    /// kind.
    /// </summary>
    public enum PermissionFilterType
    {
        All,
        Users,
        Roles,
        Applications,
        Both = All,
        User = Users,
        Ugs = Users,
        Role = Roles,
        Application = Applications,
    }
}
