namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerCredentialMode
    {
        Credential,
        Password,
        PrivateKey,
        Standard,
        UsePrivateKeyCredential,
        UserNameAndPassword,
    }
}
