namespace Daldevel.RemoteDesktopManager
{
    public enum SyncHostSource
    {
        Default,
        CommonName,
        DNS,
        DnsHostName,
        IPAddress,
        Name,
        PrimaryIpAddress,
        SourceConnection,
        TemplateHostOrSessionName,
    }
}
