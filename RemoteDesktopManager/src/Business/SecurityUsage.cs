namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Who may use one right: the override and, for a custom override, the roles.
    /// </summary>
    public class SecurityUsage
    {
        public SecurityUsage(SecurityRoleRight right)
        {
            Right = right;
            Roles = [];
        }

        public SecurityRoleRight Right { get; }

        public SecurityRoleOverride Override { get; set; }

        public string[] Roles { get; set; }

        public ConnectionPermission GetConnectionPermission()
        {
            return new ConnectionPermission { Right = Right, Override = Override, Roles = Roles };
        }
    }
}
