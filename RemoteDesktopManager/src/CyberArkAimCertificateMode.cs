namespace Daldevel.RemoteDesktopManager
{
    public enum CyberArkAimCertificateMode
    {
        None,
        Automatic,
        Certificate,
        ClientCertificate,
        FromStore,
        Manual,
        Store,
        Thumbprint,
    }
}
