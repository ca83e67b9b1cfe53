namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpCommand
    {
        Walk,
    }
}
