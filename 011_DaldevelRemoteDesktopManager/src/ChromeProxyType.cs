namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ChromeProxyType
    {
        Default,
        None,
        Http,
        Https,
        Socks4,
        Socks4a,
        Socks5,
        TCP,
        SOCKS5,
        ProxySettings,
        FixedServer,
    }
}
