/*
 * Holds a single boolean flag saying whether boot diagnostics are enabled.
 */
namespace Daldevel.RemoteDesktopManager.Business.AzureVMs;

public class AzureVMBootDiagnostics
{
    public bool Enabled { get; set; }
}
