namespace Daldevel.RemoteDesktopManager
{
    public enum PublicAccessType
    {
        None,
        Blob,
        BlobContainer,
    }
}
