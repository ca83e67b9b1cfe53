namespace Daldevel.RemoteDesktopManager.Business.Entities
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
