namespace Daldevel.RemoteDesktopManager
{
    public enum PrivateKeyCertificateType
    {
        None,
        Data,
        File,
        Local,
    }
}
