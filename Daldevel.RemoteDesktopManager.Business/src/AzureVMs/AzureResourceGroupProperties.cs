/*
 * Holds an Azure resource group's provisioning state, which stays empty until set.
 */
namespace Daldevel.RemoteDesktopManager.Business.AzureVMs
{
    public class AzureResourceGroupProperties
    {
        public string ProvisioningState { get; set; } = string.Empty;

        public AzureResourceGroupProperties()
        {
        }
    }
}
