/*
 * Opens and closes a linked Linux session through the existing-session logic: each call first
 * copies the entry's VPNLinkLinuxID into its ExistingSessionID, so the base class looks up that
 * session. The ID is written onto the passed entry itself, which keeps the change.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(VPNLinkTypeDescriptor))]
    public class VPNLinkOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.Linux;

        public override bool Close(ConnectionEngine engine, string vpnName, Connection connection)
        {
            connection.VPN.ExistingSessionID = connection.VPN.VPNLinkLinuxID;

            return base.Close(engine, vpnName, connection);
        }

        public override VpnResult Open(ConnectionEngine engine, Connection connection, OpenConnectionParameter parameter = null)
        {
            connection.VPN.ExistingSessionID = connection.VPN.VPNLinkLinuxID;

            return base.Open(engine, connection, parameter);
        }
    }
}
