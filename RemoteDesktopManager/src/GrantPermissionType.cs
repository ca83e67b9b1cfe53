namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a batch grant gives rights: one by one, or as a permission set.
    /// </summary>
    public enum GrantPermissionType
    {
        Granular,
        PermissionSet,
    }
}
