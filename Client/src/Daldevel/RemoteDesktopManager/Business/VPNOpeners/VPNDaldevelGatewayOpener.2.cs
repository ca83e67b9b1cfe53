/*
 * Starts and stops nothing: Open always returns a successful result whose connection is the entry
 * itself and whose process is null, and Close always returns true.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(DaldevelGatewayVPNTypeDescriptor))]
    public class VPNDaldevelGatewayOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.DaldevelGateway;

        public override bool Close(string vpnName, Connection vpn)
        {
            return true;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            return new VpnResult(vpn, vpn, vpn.Name, true, null, Application, ApplicationSubType, false);
        }
    }
}
