namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpSecurityLevel
    {
        None,
    }
}
