namespace Daldevel.RemoteDesktopManager
{
    public enum VaultPermissionRole
    {
        RoleId,
    }
}
