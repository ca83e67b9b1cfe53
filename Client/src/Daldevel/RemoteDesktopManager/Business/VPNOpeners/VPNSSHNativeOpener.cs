/*
 * Provides an SSH-based VPN by opening a clone of the entry as an SSH shell connection, and closes
 * the first opened SSH shell that carries the entry's ID. Open follows the proxy tunnel opener's
 * steps with three differences: it keeps the clone's ConnectionSubType, copies no private vault
 * search string, and leaves the clone's events as cloned.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
    public class VPNSSHNativeOpener : VPNOpener
    {
        public VPNSSHNativeOpener()
        {
        }

        public override bool Close(string vpnName, Connection vpn)
        {
            // Returns true after closing the first opened SSHShell connection with the entry's ID,
            // and false when none matches.
            Guid id = vpn.ID;
            foreach (OpenedConnection connection in OpenedConnectionService.OpenedConnections)
            {
                if (connection.ConnectionID == id)
                {
                    if (connection.ConnectionType == ConnectionType.SSHShell)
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
            get { return VPNApplication.NativeSSH; }
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var vpnConnection = vpn.VPN;
            var sshConnection = vpn.Clone();

            sshConnection.ConnectionType = ConnectionType.SSHShell;
            sshConnection.VPN.Mode = VPNMode.None;

            // The credential link fields are copied from the entry's VPN settings onto the clone
            // only when a VPN credential connection ID is set; otherwise the clone keeps what
            // Clone produced.
            if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
            {
                sshConnection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
                sshConnection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
                sshConnection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
                sshConnection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
            }

            // The Tunnel override is applied after the type change and the credential copy, so it
            // acts on the finished SSH clone.
            ConnectionOverrideService.ApplyOverride(sshConnection, OverrideMode.Tunnel);

            var result = ConnectionService.OpenConnection(sshConnection);
            if (result == null)
                return null;

            // Reported as opened with no process, using the clone's name as the VPN name along
            // with this opener's Application and ApplicationSubType.
            return new VpnResult(sshConnection, vpn, sshConnection.Name, true, null, Application, ApplicationSubType, false);
        }
    }
}
