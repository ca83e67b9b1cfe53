/*
 * Holds one AzureVMBootDiagnostics value, which stays null until it is assigned.
 */
namespace Daldevel.RemoteDesktopManager.Business.AzureVMs;

public class AzureVMDiagnosticsProfile
{
    public AzureVMBootDiagnostics BootDiagnostics { get; set; }
}
