namespace Daldevel.RemoteDesktopManager
{
    public enum CyberArkRSASecurIDCredentialSource
    {
        ConnectionID,
        Database,
        FromCyberArkAAMUserVault,
        FromRDM,
        LookupUserVault,
        PrivateVault,
        r1,
        SpecifyConnection,
        UserVault,
        UserVaultSearch,
    }
}
