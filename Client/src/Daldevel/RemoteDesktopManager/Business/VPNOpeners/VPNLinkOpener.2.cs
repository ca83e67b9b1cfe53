/*
 * Treats a VPN link as an existing session: before delegating to the existing-session logic, Open
 * and Close both copy VPNLinkLinuxID into ExistingSessionID on the passed connection, so that ID
 * picks the session to open or close. The assignment remains on the caller's object after the
 * call.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(VPNLinkTypeDescriptor))]
    public class VPNLinkOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.VPNLink;

        public override bool Close(string vpnName, Connection connection)
        {
            connection.VPN.ExistingSessionID = connection.VPN.VPNLinkLinuxID;
            return base.Close(vpnName, connection);
        }

        public override VpnResult Open(Connection connection, OpenConnectionParameter parameter = null)
        {
            connection.VPN.ExistingSessionID = connection.VPN.VPNLinkLinuxID;
            return base.Open(connection, parameter);
        }

    }
}
