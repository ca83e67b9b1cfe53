namespace Daldevel.RemoteDesktopManager
{
    public enum PortKnockProtocolType
    {
        Tcp,
        Udp,
    }
}
