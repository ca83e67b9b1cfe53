namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The kind of a role: one defined by an administrator (the default), a user group role, or a user's own role.
    /// </summary>
    public enum RoleType
    {
        Custom,
        Role,
        IndividualUserRole
    }
}
