/*
 * Opens a VPN through VPNService and returns a connection result. The result carries the VPN
 * process, its dynamic port and the force-localhost flag. Null is returned when the service
 * returns nothing or reports that the VPN did not open.
 */
using System.Diagnostics;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(VPNConnectionTypeDescriptor), false)]
    public class VPNConnector : BaseConnector
    {
        public VPNConnector() :  base()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var vpnResult = VPNService.OpenVPN(connection);

            if (vpnResult == null || vpnResult.Opened == false)
                return null;

            return new ConnectionResult(ConnectionType.VPN, connection, openConnectionMode, vpnResult.Process)
            {
                VpnDynamicPort = vpnResult.DynamicPort,
                ForceLocalhost = vpnResult.ForceLocalhost,
            };
        }
    }
}
