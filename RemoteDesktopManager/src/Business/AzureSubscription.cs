/*
 * Holds three text settings of a subscription, all starting empty, and copies itself with a
 * shallow member-wise clone.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AzureSubscription
    {
        public AzureSubscription()
        {
            Name = string.Empty;
            SubscriptionID = string.Empty;
            Thumbprint = string.Empty;
        }

        [DefaultValue("")]
        public string Name { get; set; }
        [DefaultValue("")]
        public string SubscriptionID { get; set; }
        [DefaultValue("")]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Strings are immutable, so this shallow copy gives an independent object for all three
        /// properties.
        /// </summary>
        public AzureSubscription Clone()
        {
            return MemberwiseClone() as AzureSubscription;
        }
    }
}
