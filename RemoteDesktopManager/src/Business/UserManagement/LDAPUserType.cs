namespace Daldevel.RemoteDesktopManager.Business.UserManagement
{
    /// <summary>
    /// What a UserSecurity row holds, as its UserType column stores it: a user (0) or a role (1).
    /// </summary>
    public enum LDAPUserType
    {
        Users = 0,
        Roles = 1
    }
}
