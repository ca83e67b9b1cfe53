namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Holds a data source's permissions (the data source settings, or a server's own model) for the
    /// permission editor and BaseConnectionDataSource.SavePermissions.
    /// </summary>
    public interface IPermissionsProvider
    {
        DataSourcePermission[] Permissions { get; set; }

        PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right);
    }
}
