/*
 * Opens the VPN as an SSH session. It clones the connection along with its sensitive data, makes
 * the clone a PowerShell connection with VPN mode None, applies the OpenSSH override and opens the
 * clone through the connection service. Close looks for an opened PowerShell connection whose ID
 * matches the VPN connection and closes it.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [VPNOpenerAttribute(VPNApplication.SSHNative, VPNApplicationSubType.SSHNative)]
    public class VPNSSHNativeOpener : VPNOpener
    {
        public VPNSSHNativeOpener()
        {
            
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.SSHNative; }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var vpnConnection = vpn.VPN;

            var connection = vpn.Clone(includeSensitiveData: true);
            connection.ConnectionType = ConnectionType.PowerShell;
            connection.VPN.Mode = VPNMode.None;

            // The credential reference fields are copied onto the clone only when a credential
            // connection ID is set; otherwise the clone keeps what Clone gave it.
            if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
            {
                connection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
                connection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
                connection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
                connection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
            }

            Kernel.ConnectionOverrideService.ApplyOverride(connection, OverrideMode.OpenSSH, true);

            // If the open fails, the result is null rather than a failed VpnResult.
            if (Kernel.ConnectionService.OpenConnection(connection) == null)
            {
                return null;
            }

            // The result pairs the opened clone with the original connection and uses the clone's
            // name.
            return new VpnResult(connection, vpn, connection.Name, true, null, this.Application, ApplicationSubType); ;
        }

        /// <summary>
        /// Only the first matching opened connection is closed. Returns false when none matches the
        /// ID with the PowerShell type.
        /// </summary>
        public override bool Close(string vpnName, Connection vpn)
        {
            var connectionId = vpn.ID;

            foreach (var vpnConn in Kernel.OpenedConnectionService.OpenedConnections)
            {
                var id = vpnConn.ConnectionID;
                if (vpnConn.ConnectionID == connectionId && vpnConn.ConnectionType == ConnectionType.PowerShell)
                {
                    vpnConn.Close();
                    return true;
                }
            }

            return false;
        }

    }
}
