/*
 * Registers an opener for the RDP gateway VPN type that does no work of its own. Close reports
 * success for any name and connection without acting, and Open ignores its arguments.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners;

[OpenerForVPNTypeDescriptor(typeof(RDPGatewayVPNTypeDescriptor))]
public class VPNRDPGatewayOpener : VPNOpener
{
	public override VPNApplication Application => VPNApplication.RDPGateway;

    public override bool Close(string vpnName, Connection vpn)
    {
        return true;
    }



	/// <summary>
	/// Callers always get a null result from this opener.
	/// </summary>
	public override VpnResult Open(Connection connection, OpenConnectionParameter parameter = null)
    {
          return null;
    }
}
