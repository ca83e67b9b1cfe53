namespace Daldevel.RemoteDesktopManager
{
    public enum RDPKDCDetectionMethod
    {
        Default,
        Custom,
        Dns,
        DNSSRVResource,
        Explicit,
        KDCProxyName,
        KDCProxyString,
    }
}
