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
        CredentialVault,
        Document,
        Documents,
        Hybrid,
        Identity,
        IdentityTemplate,
        Passwords,
        Secret,
        Shared,
        SharedLink,
        SystemBackup,
        UserVault,
        VaultUsers,
        PAM,
        Credentials = Credential,
        Secrets = Secret,
    }
}
