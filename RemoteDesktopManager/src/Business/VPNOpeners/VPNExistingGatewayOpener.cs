/*
 * Treats the VPN as a gateway that is already in place. Close does nothing and reports success,
 * and Open always returns a successful VpnResult that uses the connection itself for both
 * connection fields and its Name.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [VPNOpenerAttribute(VPNApplication.ExistingGateway, VPNApplicationSubType.ExistingGateway)]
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
            return true;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            return new VpnResult(vpn, vpn, vpn.Name, true, null, this.Application, ApplicationSubType);
        }

    }
}
