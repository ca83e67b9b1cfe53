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
        // The entry editor's choices: the root's setting, or the security administrators only.
        Default,
        SecurityAdministrator,
    }
}
