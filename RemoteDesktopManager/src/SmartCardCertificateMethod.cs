namespace Daldevel.RemoteDesktopManager
{
    public enum SmartCardCertificateMethod
    {
        Default,
        CAPI,
        FromSubject,
    }
}
