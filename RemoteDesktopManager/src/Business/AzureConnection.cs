/*
 * Holds an Azure connection's subscription list, starting empty, and can make a shallow copy of
 * itself.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class AzureConnection : BaseConnection
    {
        public AzureConnection()
        {
            this.Subscriptions = new AzureSubscription[0];
        }

        public AzureSubscription[] Subscriptions { get; set; }

        public AzureConnection Clone()
        {
            // MemberwiseClone is shallow, so the copy shares this instance's Subscriptions array.
            return this.MemberwiseClone() as AzureConnection;
        }
    }
}
