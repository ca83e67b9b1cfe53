namespace Daldevel.RemoteDesktopManager
{
    public enum OtpHashMode
    {
        Sha1,
        Sha256,
        Sha512,
    }
}
