/*
 * Registers an opener for the SSH gateway VPN type that opens nothing itself. Open returns a
 * successful VpnResult holding the given connection twice and its name, so a null vpn throws.
 * Close always reports success.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners;

[OpenerForVPNTypeDescriptor(typeof(SSHGatewayVPNTypeDescriptor))]
public class VPNSSHGatewayOpener : VPNOpener
{
	public override VPNApplication Application => VPNApplication.SSHGateway;

    public override bool Close(string vpnName, Connection vpn)
    {
        return true;
    }


    public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
    {
        return new VpnResult(vpn, vpn, vpn.Name, true, null, Application, this.ApplicationSubType);
    }
}
