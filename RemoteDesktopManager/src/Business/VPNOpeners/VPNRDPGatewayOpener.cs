/*
 * Registers an opener for the RDP gateway VPN application. Its Close reports success without doing
 * anything, and its Open returns null instead of a VpnResult.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    public class VPNRDPGatewayOpener : VPNOpener
    {
        public override VPNApplication Application => VPNApplication.RDPGateway;
        public override bool Close(string vpnName, Connection connection)
        {
            return true;
        }

        public override VpnResult Open(Connection connection, OpenConnectionParameter parameter = null)
        {
            return null;
        }
    }
}
