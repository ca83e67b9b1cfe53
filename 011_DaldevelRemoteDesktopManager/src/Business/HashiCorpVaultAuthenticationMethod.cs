namespace Daldevel.RemoteDesktopManager.Business
{
    public enum HashiCorpVaultAuthenticationMethod
    {
        ApiKey,
        AppId,
        AppRole,
        HashiCorpVaultHelper,
        LDAP,
        Ldap,
        NotSet,
        OKTA,
        OktaUserPassword,
        Radius,
        Token,
        UserAndPassword,
        UserAndPasswordKerberos,
        UserAndPasswordLdap,
        UserPass,
        Userpass,
        UserPassword,
    }
}
