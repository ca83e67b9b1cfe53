namespace Daldevel.RemoteDesktopManager
{
    public enum SSHKeyFormat
    {
        None,
        Unknown,
        ED25519,
        OpenSSH,
        PEM,
        Pkcs1,
        Pkcs8,
        Putty,
        RFC4716,
        XML,
        OpenSsh = OpenSSH,
        PKCS1 = Pkcs1,
        PKCS8 = Pkcs8,
        PuTTY = Putty,
    }
}
