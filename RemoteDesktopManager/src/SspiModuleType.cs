namespace Daldevel.RemoteDesktopManager
{
    public enum SspiModuleType
    {
        None,
        Default,
        DaldevelSspi,
    }
}
