namespace Daldevel.RemoteDesktopManager
{
    public enum X509PfxEncryption
    {
        AES256SHA256,
        TripleDesSha1,
    }
}
