/*
 * Keeps all behaviour inherited from the existing-session opener and is registered for the
 * existing proxy tunnel descriptor. The only change is that Application reports
 * ExistingProxyTunnel.
 */
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingProxyTunnelVPNTypeDescriptor))]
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
