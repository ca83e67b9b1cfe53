namespace Daldevel.RemoteDesktopManager
{
    public enum RepositoryAccessRequestVaultType
    {
        Standard,
        Pam,
        PasswordAccess,
        SERVER,
    }
}
