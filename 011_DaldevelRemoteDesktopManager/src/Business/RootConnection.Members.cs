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
    }
}
