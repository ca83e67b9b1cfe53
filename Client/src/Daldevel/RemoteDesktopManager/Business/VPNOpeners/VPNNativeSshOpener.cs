/*
 * Opens a VPN as an SSH tunnel made from a clone of the entry itself. The clone becomes an
 * SshTunnel with VPN mode None, takes the entry's VPN credential references, gets a new empty
 * event set, has VPN overrides applied and is then opened. Close closes the opened connection with
 * the entry's own ID.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
    public class VPNNativeSshOpener : VPNOpener
    {
        public new static int VPNChainingLevel { get; set; }
        public override VPNApplication Application => VPNApplication.NativeSSH;

        public override bool Close(ConnectionEngine engine, string vpnName, Connection vpn)
        {
            OpenedConnectionService.Close(engine, vpn.ID);
            return true;
        }

        public override VpnResult Open(ConnectionEngine engine, Connection vpn, OpenConnectionParameter parameter = null)
        {
            var vpnConnection = vpn.VPN;
            // Working on a clone keeps the type and mode changes off the entry.
            var connection = vpn.Clone(true, false);
            
            connection.ConnectionType = ConnectionType.SshTunnel;
            connection.VPN.Mode = VPNMode.None;
            
            
            if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
            {
                connection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
                connection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
                connection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
                connection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
            }

            connection.Events = new ConnectionEvents();
            connection.DisableSpecificSettingsApplyCredentialsOnMain = true;
            ConnectionOverrideService.ApplyOverride(engine, connection, OverrideMode.OverrideVPN, true);

            var openresult = ConnectionManager.OpenConnection(engine, connection);
            // A failed open gives null, not an unsuccessful result.
            if (openresult == null)
            {
                return null;
            }

            // The result holds the clone as the session and no process.
            return new VpnResult(connection, vpn, connection.Name, true, null, Application, ApplicationSubType);
        }
    }
}
