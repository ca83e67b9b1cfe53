/*
 * Holds a network interface resource ID, which starts as an empty string rather than null.
 */
namespace Daldevel.RemoteDesktopManager.Business.AzureVMs;

public class AzureVMNetworkInterface
{
    public string Id { get; set; } = string.Empty;
}
