namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpAuthenticationProtocol
    {
        None,
    }
}
