namespace Daldevel.RemoteDesktopManager
{
    public enum JetsocatListenerMode
    {
        AgentProxy,
        Forward,
        Http,
        Listen,
        Proxy,
        Rdp,
        Rendezvous,
        Rpc,
        Socks5,
        Ssh,
        Tcp,
    }
}
