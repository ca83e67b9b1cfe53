namespace Daldevel.RemoteDesktopManager
{
    public enum X509ExportContentType
    {
        Der,
        Pem,
    }
}
