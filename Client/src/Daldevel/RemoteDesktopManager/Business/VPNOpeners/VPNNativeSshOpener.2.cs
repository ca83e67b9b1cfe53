/*
 * Opens an SSH tunnel by cloning the VPN entry, turning the clone into an SSH shell with no VPN of
 * its own, and opening it through the connection manager; Close closes the opened connection that
 * has the entry's ID. Open returns null when the open fails, and otherwise a successful result
 * holding the clone and no process. Close returns true whether or not an ID was present.
 */
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
    public class VPNNativeSshOpener : VPNOpener
    {
        public static int VPNChainingLevel { get; set; }

        public override VPNApplication Application => VPNApplication.NativeSSH;

        public override bool Close(string vpnName, Connection vpn)
        {
            var sshConnectionID = vpn.ID;

            // Only a non-null ID is passed to the close call.
            if (sshConnectionID != null)
            {
                OpenedConnectionService.Close(vpn.ID);
            }

            return true;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            VPNConnection vpnConn = vpn.VPN;

            Connection connection = vpn.Clone(true, false);
            connection.ConnectionType = ConnectionType.SSHShell;
            // NoVPN keeps opening the clone from starting VPN handling for it again.
            connection.VPN.Mode = VPNMode.NoVPN;

            // A linked VPN credential is copied onto the clone's VPN settings; without one the
            // clone keeps what Clone gave it.
            if (!string.IsNullOrEmpty(vpnConn.VPNCredentialConnectionID))
            {
                connection.VPN.VPNCredentialConnectionID = vpnConn.VPNCredentialConnectionID;
                connection.VPN.CredentialConnectionGroup = vpnConn.CredentialConnectionGroup;
                connection.VPN.CredentialDynamicDescription = vpnConn.CredentialDynamicDescription;
                connection.VPN.CredentialDynamicValue = vpnConn.CredentialDynamicValue;
            }

            // The clone gets a new ConnectionEvents object instead of the entry's events.
            connection.Events = new ConnectionEvents();

            connection.DisableSpecificSettingsApplyCredentialsOnMain = true; //username/password/domain already set from the VPN

            // Connection-only overrides are applied to the clone before it is opened.
            ConnectionOverrideService.ApplyOverride(connection, OverrideMode.ConnectionOnly, true);
            if (Managers.ConnectionManager.OpenConnection(connection) == null)
            {
                return null;
            }

            // The process is null because the opened connection's process is not kept.
            return new VpnResult(connection, vpn,
                connection.Name, true, null, Application,
                ApplicationSubType,
                isCascading: false);
        }
    }
}
