namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpDestinationEngine
    {
        NotSpecified,
    }
}
