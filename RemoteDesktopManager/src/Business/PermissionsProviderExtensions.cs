using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Writing one right's permission into a data source's permissions, as the permission editor
    /// does before BaseConnectionDataSource.SavePermissions.
    /// </summary>
    public static class PermissionsProviderExtensions
    {
        /// <summary>
        /// Replaces the permission of the info's right and keeps the others; a custom override with
        /// no roles would grant nothing, so it is stored as Default.
        /// </summary>
        public static void SetPermissions(this IPermissionsProvider provider, PermissionDataSourceSecurityRoleInfo roleInfo)
        {
            if (provider == null || roleInfo == null)
                return;

            if (roleInfo.Override == SecurityRoleOverride.Custom && Daldevel.Utils.ArrayUtils.IsNullOrEmpty(roleInfo.Roles))
                roleInfo.Override = SecurityRoleOverride.Default;

            provider.Permissions = [.. (provider.Permissions ?? []).Where(p => p.Right != roleInfo.Right), roleInfo.ToPermission()];
        }
    }
}
