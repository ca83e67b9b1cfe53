namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpVersion
    {
        V1,
    }
}
