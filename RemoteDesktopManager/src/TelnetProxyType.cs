namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetProxyType
    {
        None,
        Http,
        HTTPConnect,
        ProxyHttp,
        Socks4,
        Socks5,
    }
}
