namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Who may approve a temporary access request on an entry.
    /// </summary>
    public enum TemporaryAccessAuthorizer
    {
        Inherit,
        All,
        CustomRoles,
        RootConnection,
        None,
        FromVault,
        RoleAdmin,
        SpecificPeople,
        SpecificUsers,
        System,
    }
}
