namespace Daldevel.RemoteDesktopManager
{
    public enum RepositoryAccessRequestType
    {
        ACCES_REQUEST_TYPE_INDIVIDUAL,
        AccessRequestVault,
        TemporaryAccess,
        UserRole,
        VaultAccess,
    }
}
