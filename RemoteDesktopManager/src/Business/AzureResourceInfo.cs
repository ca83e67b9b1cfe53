using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Azure subscription and resource group an entry's resource is in, each set here or
    /// inherited from the folders above.
    /// </summary>
    [Serializable]
    public class AzureResourceInfo
    {
        public AzureResourceInfo()
        {
        }

        /// <summary>
        /// The values a folder's VPN settings give its entries.
        /// </summary>
        public AzureResourceInfo(VPNConnection vpn)
        {
            var info = vpn?.AzureResourceInfo;
            if (info != null)
            {
                this.ResourceGroup = info.ResourceGroup;
                this.ResourceGroupResourceMode = info.ResourceGroupResourceMode;
                this.SubscriptionID = info.SubscriptionID;
                this.SubscriptionIDResourceMode = info.SubscriptionIDResourceMode;
            }
        }

        [DefaultValue("")]
        public string ResourceGroup { get; set; } = string.Empty;

        public AzureResourceMode ResourceGroupResourceMode { get; set; }

        [DefaultValue("")]
        public string SubscriptionID { get; set; } = string.Empty;

        public AzureResourceMode SubscriptionIDResourceMode { get; set; }

        public bool UseEntryNameAsAzureResourceName { get; set; }
    }
}
