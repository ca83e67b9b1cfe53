/*
 * Mac VPN connection whose Clone gives a member copy with its own AddOn.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class VPNConnectionMac : VPNConnection
    {
        public VPNConnectionMac Clone()
        {
            VPNConnectionMac clone = MemberwiseClone() as VPNConnectionMac;

            if (clone != null)
            {
                // Without this step, the clone and the original would share one AddOn object.
                if (AddOn != null)
                {
                    clone.AddOn = this.AddOn.Clone();
                }
            }

            return clone;
        }      
    }
}
