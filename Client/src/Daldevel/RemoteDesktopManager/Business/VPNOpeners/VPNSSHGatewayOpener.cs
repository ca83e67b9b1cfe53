/*
 * Starts nothing for the SSH gateway VPN type: Close always returns true, and Open returns a
 * successful result whose session and entry are both the given entry, with no process.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(SSHGatewayVPNTypeDescriptor))]
    public class VPNSSHGatewayOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.SSHGateway;
        public override bool Close(ConnectionEngine engine, string vpnName, Connection vpn)
        {
            return true;
        }

        public override VpnResult Open(ConnectionEngine engine, Connection vpn,OpenConnectionParameter parameter = null)
        {
            return new VpnResult(vpn, vpn, vpn.Name, true, null, Application, ApplicationSubType);
        }
    }
}
