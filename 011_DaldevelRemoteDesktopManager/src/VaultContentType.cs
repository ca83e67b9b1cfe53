namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a vault is meant to hold.
    /// </summary>
    public enum VaultContentType
    {
        None,
        Default,
        Everything,
        AllContents,
        Business,
        Contact,
        Credential,
        Credentials,
        CredentialVault,
        Document,
        Documents,
        Hybrid,
        Identity,
        IdentityTemplate,
        Passwords,
        Secret,
        Secrets,
        Shared,
        SharedLink,
        SystemBackup,
        UserVault,
        VaultUsers,
        PAM,
    }
}
