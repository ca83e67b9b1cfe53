namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The access a user or role has before a grant: none, the vault's default, full control of the
    /// vault, or an administrator's.
    /// </summary>
    public enum UserRoleItemRight
    {
        LevelDefault,
        LevelNoAccess,
        LevelFullControl,
        LevelAdministrator,
    }
}
