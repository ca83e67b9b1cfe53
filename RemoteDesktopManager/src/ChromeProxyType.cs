/*
 * Chrome proxy types, numbered from Default (0); SOCKS5 aliases Socks5, so both are 6.
 */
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
        ProxySettings,
        FixedServer,
        SOCKS5 = Socks5,
    }
}
