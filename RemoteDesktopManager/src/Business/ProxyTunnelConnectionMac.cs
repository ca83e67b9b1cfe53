/*
 * Mac variant of a proxy tunnel connection that adds no members; Clone returns a shallow member
 * copy typed as this class.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ProxyTunnelConnectionMac : ProxyTunnelConnection
    {
        public ProxyTunnelConnectionMac()
        {
            
        }

        public ProxyTunnelConnectionMac Clone()
        {
            ProxyTunnelConnectionMac clone = this.MemberwiseClone() as ProxyTunnelConnectionMac;

            return clone;
        }        
    }
}
