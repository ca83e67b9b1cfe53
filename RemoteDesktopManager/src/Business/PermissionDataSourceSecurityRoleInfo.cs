namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A data source right's override and roles, as PermissionSecurityRoleInfo is for an entry's.
    /// </summary>
    public class PermissionDataSourceSecurityRoleInfo
    {
        private string[] roles;

        public PermissionDataSourceSecurityRoleInfo(SecurityRoleDataSourceRight right)
        {
            this.Right = right;
        }

        public SecurityRoleOverride Override { get; set; }

        public SecurityRoleDataSourceRight Right { get; private set; }

        /// <summary>
        /// Stored roles count only under a Custom override.
        /// </summary>
        public string[] Roles
        {
            get => this.Override == SecurityRoleOverride.Custom ? this.roles : new string[0];
            set => this.roles = value;
        }

        public DataSourcePermission ToPermission()
        {
            return new DataSourcePermission { Right = this.Right, Roles = this.Roles, Override = this.Override };
        }
    }
}
