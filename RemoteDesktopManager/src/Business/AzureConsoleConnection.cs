/*
 * Keeps an Azure console connection's list of subscriptions and copies it so that the copy owns
 * separate subscription objects. Clone makes a shallow member copy, then replaces the shared array
 * with per-element clones.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AzureConsoleConnection : BaseConnection
    {
        public AzureConsoleConnection()
        {
            // Starts as an empty array rather than null, so CloneSubscriptions can enumerate it
            // without a check.
            Subscriptions = new AzureSubscription[0];
        }

        public AzureSubscription[] Subscriptions { get; set; }

        public AzureConsoleConnection Clone()
        {
            AzureConsoleConnection clone = this.MemberwiseClone() as AzureConsoleConnection;

            if (clone != null)
            {
                clone.Subscriptions = CloneSubscriptions();
            }

            return clone;
        }

        private AzureSubscription[] CloneSubscriptions()
        {
            List<AzureSubscription> clones = new List<AzureSubscription>();

            foreach (var azureSubscription in this.Subscriptions)
            {
                clones.Add(azureSubscription.Clone());
            }

            return clones.ToArray();
        }        
    }
}
