namespace Daldevel.RemoteDesktopManager
{
    public enum XmlTransferType
    {
        Credential,
        CredentialSync,
        DataEntry,
        WebBrowser,
        Website,
    }
}
