/*
 * Specializes VPNExistingSessionOpener only by reporting ExistingProxyTunnel as its VPN
 * application; all other behaviour is inherited from the base class.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    public class VPNExistingProxyTunnelSessionOpener : VPNExistingSessionOpener
    {
        public VPNExistingProxyTunnelSessionOpener()
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.ExistingProxyTunnel; }
        }
    }
}
