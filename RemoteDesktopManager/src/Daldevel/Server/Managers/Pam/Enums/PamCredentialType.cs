namespace Daldevel.Server.Managers.Pam.Enums
{
    public enum PamCredentialType
    {
        Unknown,
        UsernamePassword,
        PrivateKey,
        Certificate,
        ActiveDirectory,
        AzureAD,
        LocalUser,
        SqlServer,
        MySql,
        Oracle,
        PostgreSQL,
        Ssh,
        AnyIdentity,
    }
}
