namespace Daldevel.RemoteDesktopManager.Business
{
    public enum HashiCorpVaultAuthenticationMethod
    {
        ApiKey,
        AppId,
        AppRole,
        HashiCorpVaultHelper,
        LDAP,
        NotSet,
        OKTA,
        OktaUserPassword,
        Radius,
        Token,
        UserAndPassword,
        UserAndPasswordKerberos,
        UserAndPasswordLdap,
        UserPass,
        UserPassword,
        Ldap = LDAP,
        Userpass = UserPass,
    }
}
