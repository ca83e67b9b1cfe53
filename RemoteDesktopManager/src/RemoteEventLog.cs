/*
 * Windows event logs to choose from. All comes first, so it is the default value 0, ahead of the
 * standard and service logs.
 */
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Classic Windows Event Log.
    /// </summary>
    public enum RemoteEventLog
    {
        All,
        Application,
        Security,
        System,
        DFSReplication,
        DirectoryService,
        DNSServer,
        HardwareEvents,
        InternetExplorer,
        KeyManagementService,
        WindowsPowerShell,
    }
}
