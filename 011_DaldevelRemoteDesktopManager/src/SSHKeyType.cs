namespace Daldevel.RemoteDesktopManager
{
    public enum SSHKeyType
    {
        Unknown,
        DSA,
        Dsa,
        ECDSA,
        EcDsa,
        Ecdsa,
        ED25519,
        Ed25519,
        RSA,
        Rsa,
    }
}
