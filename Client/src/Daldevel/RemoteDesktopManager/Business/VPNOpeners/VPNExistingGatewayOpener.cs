/*
 * Handles connections that need no separate VPN step: opening succeeds at once under the
 * connection's own name, and closing does nothing.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingGatewayVPNTypeDescriptor))]
    public class VPNExistingGatewayOpener : VPNOpener
    {
        
        public VPNExistingGatewayOpener()
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.ExistingGateway; }
        }


        public override bool Close(string vpnName, Connection vpn)
        {
            // No process or service is involved, so there is nothing to stop and the result is
            // always true.
            return true;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            // Starts nothing, and the same connection fills both connection slots of the result.
            return new VpnResult(vpn, vpn, vpn.Name, true, null, this.Application, this.ApplicationSubType);
        }
    }
}
