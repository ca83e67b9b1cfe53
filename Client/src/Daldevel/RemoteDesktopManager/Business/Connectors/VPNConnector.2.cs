/*
 * Opens a VPN through VPNService and turns the outcome into a ConnectionResult that carries the
 * VPN process, the dynamic port and the ForceLocalhost flag.
 */
#region Using Directives

using System;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// VPN Connector. (Type: VPN)
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(VPNConnectionTypeDescriptor))]
    public class VPNConnector : BaseConnector
    {
        #region Methods

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            VpnResult vpnResult = VPNService.OpenVPN(connection);

            // A missing result or one that did not open yields null, so no session is recorded.
            if (vpnResult is null || !vpnResult.Opened)
            {
                return null;
            }

            // The dynamic port and localhost flag are copied onto the result.
            return new ConnectionResult(ConnectionType.VPN, connection, openConnectionMode, vpnResult.Process, BusinessSessionRecordingParameters.Get()) { VpnDynamicPort = vpnResult.DynamicPort, ForceLocalhost = vpnResult.ForceLocalhost };
        }

        #endregion

    }
}
