using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class RootConnection
    {
        public DataSourceLicense[] Licenses { get; set; }

        public VaultVariable[] Variables { get; set; }

        public bool AllowVPNChaining { get; set; }

        [DefaultValue("")]
        public string TreeViewCustomField5ColumnLabel { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TreeViewCustomField4ColumnLabel { get; set; } = string.Empty;

        public PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right)
        {
            var permission = this.Permissions?.FirstOrDefault(p => p.Right == right);
            return new PermissionDataSourceSecurityRoleInfo(right) { Override = permission?.Override ?? SecurityRoleOverride.Default, Roles = permission?.Roles };
        }

        /// <summary>
        /// Replaces the permission of the info's right and keeps the others; a custom override with
        /// no roles would grant nothing, so it is stored as Default.
        /// </summary>
        public void SetPermissions(PermissionDataSourceSecurityRoleInfo roleInfo)
        {
            if (roleInfo == null)
                return;

            if (roleInfo.Override == SecurityRoleOverride.Custom && Daldevel.Utils.ArrayUtils.IsNullOrEmpty(roleInfo.Roles))
                roleInfo.Override = SecurityRoleOverride.Default;

            this.Permissions = [.. (this.Permissions ?? []).Where(p => p.Right != roleInfo.Right), roleInfo.ToPermission()];
        }
    }
}
