namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Who may use one right: the override and, for a custom override, the roles.
    /// </summary>
    public class SecurityOverride
    {
        public SecurityOverride(SecurityRoleDataSourceRight right)
        {
            Right = right;
            Roles = [];
        }

        public SecurityRoleDataSourceRight Right { get; }

        public SecurityRoleOverride Override { get; set; }

        public string[] Roles { get; set; }

        public DataSourcePermission GetDataSourcePermission()
        {
            return new DataSourcePermission { Right = Right, Override = Override, Roles = Roles };
        }
    }
}
