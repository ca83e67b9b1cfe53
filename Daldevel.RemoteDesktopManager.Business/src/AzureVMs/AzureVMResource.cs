/*
 * Holds a resource ID, which starts as an empty string so it is not null after construction.
 */
namespace Daldevel.RemoteDesktopManager.Business.AzureVMs;

public class AzureVMResource
{
    public string Id { get; set; } = string.Empty;
}
