/*
 * Provides a VPN for an entry by opening a separate proxy tunnel connection, and closes it by
 * finding that opened connection again. Open clones the entry, retypes the clone as a ProxyTunnel
 * with an empty subtype and VPN mode None, and copies the VPN credential settings when a
 * credential connection is set. It then applies the Tunnel override and opens the clone through
 * ConnectionService.
 */
using System;

using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ProxyTunnelVPNTypeDescriptor))]
    public class VPNProxyTunnelOpener : VPNOpener
    {
        public VPNProxyTunnelOpener()
        {
        }

        public override bool Close(string vpnName, Connection vpn)
        {
            // Closes only the first opened connection whose ID equals the entry's ID and whose
            // type is ProxyTunnel; false means none matched.
            Guid id = vpn.ID;
            foreach (OpenedConnection connection in OpenedConnectionService.OpenedConnections)
            {
                if (connection.ConnectionID == id)
                {
                    if (connection.ConnectionType == ConnectionType.ProxyTunnel)
                    {
                        connection.Close();
                        return true;
                    }
                }
            }
            return false;
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.NativeProxyTunnel; }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var vpnConnection = vpn.VPN;
            var tunnelConnection = vpn.Clone();

            tunnelConnection.ConnectionType = ConnectionType.ProxyTunnel;
            tunnelConnection.ConnectionSubType = string.Empty;
            // With VPN mode None, the tunnel clone is opened without a VPN of its own.
            tunnelConnection.VPN.Mode = VPNMode.None;

            if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
            {
                tunnelConnection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
                tunnelConnection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
                tunnelConnection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
                tunnelConnection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
                tunnelConnection.VPN.PrivateVaultSearchString = vpnConnection.PrivateVaultSearchString;
            }
            // A fresh ConnectionEvents object replaces whatever events the clone carried from the
            // entry.
            tunnelConnection.Events = new ConnectionEvents();

            ConnectionOverrideService.ApplyOverride(tunnelConnection, OverrideMode.Tunnel);

            var result = ConnectionService.OpenConnection(tunnelConnection);
            if (result == null)
                return null;

            // The result pairs the tunnel clone with the original entry and is reported as opened
            // with no process. A null from OpenConnection returns null before this point.
            return new VpnResult(tunnelConnection, vpn, tunnelConnection.Name, true, null, Application, ApplicationSubType, false);
        }
    }
}
