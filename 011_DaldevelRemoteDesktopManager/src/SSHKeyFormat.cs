namespace Daldevel.RemoteDesktopManager
{
    public enum SSHKeyFormat
    {
        None,
        Unknown,
        ED25519,
        OpenSSH,
        OpenSsh,
        PEM,
        Pkcs1,
        PKCS1,
        Pkcs8,
        PKCS8,
        Putty,
        PuTTY,
        RFC4716,
        XML,
    }
}
