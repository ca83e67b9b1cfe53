/*
 * Data holders for the properties of an Azure public IP and its reference back to an IP
 * configuration. They hold no logic. Strings start empty, nested values are nullable, and the
 * timeout is 0 when never set.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.AzureVMs
{
    public class AzurePublicIpProperties
    {
        public int IdleTimeoutInMinutes { get; set; }
        /// <summary>
        /// Links the public IP to an IP configuration by Id only.
        /// </summary>
        public AzureIpConfigurationReference? IpConfiguration { get; set; }
        /// <summary>
        /// Tags are kept as untyped objects, so callers must cast or inspect each entry.
        /// </summary>
        public List<object>? IpTags { get; set; }
        public string IpAddress { get; set; } = string.Empty;
        public string ProvisioningState { get; set; } = string.Empty;
        public string PublicIPAddressVersion { get; set; } = string.Empty;
        public string PublicIPAllocationMethod { get; set; } = string.Empty;
        public string ResourceGuid { get; set; } = string.Empty;

        public AzurePublicIpProperties()
        {
        }
    }

    public class AzureIpConfigurationReference
    {
        public string Id { get; set; } = string.Empty;

        public AzureIpConfigurationReference()
        {
        }
    }
}
