/*
 * Declares fourteen tool programs, numbered 0 (CommandPrompt) to 13 (Services) in listing order.
 * Inserting a member renumbers every later one.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationToolProgram
    {
        CommandPrompt,
        CertificateManager,
        ComputerManagement,
        ControlPanel,
        DeviceManager,
        EventViewer,
        GroupPolicyEditor,
        HostsFile,
        InternetInformationServicesIISManager,
        IPConfig,
        OpenNetworkConnections,
        PerformanceMonitor,
        RegistryEditor,
        Services
    }
}
