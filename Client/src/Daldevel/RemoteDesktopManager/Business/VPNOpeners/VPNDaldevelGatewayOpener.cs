/*
 * Starts nothing for this VPN type: Open returns a successful result whose session and entry are
 * both the given entry, with no process, and Close always returns true.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(DaldevelGatewayVPNTypeDescriptor))]
    public class VPNDaldevelGatewayOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.DaldevelGateway;

        public override bool Close(ConnectionEngine engine, string vpnName, Connection vpn)
        {
            return true;
        }

        public override VpnResult Open(ConnectionEngine engine, Connection vpn, OpenConnectionParameter parameter = null)
        {
            return new VpnResult(vpn, vpn, vpn.Name, true, null, Application, ApplicationSubType);
        }
    }
}
