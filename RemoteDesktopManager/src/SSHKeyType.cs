namespace Daldevel.RemoteDesktopManager
{
    public enum SSHKeyType
    {
        Unknown,
        DSA,
        ECDSA,
        Ed25519,
        RSA,
        Dsa = DSA,
        EcDsa = ECDSA,
        Ecdsa = ECDSA,
        ED25519 = Ed25519,
        Rsa = RSA,
    }
}
