/*
 * Opens VPN entries through VPNService and turns the outcome into a ConnectionResult. Connect
 * returns null when the service gives no result or reports the VPN as not opened. Otherwise the
 * result carries the VPN process together with the dynamic port and the localhost flag reported by
 * the service.
 */
namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Services;

    [ConnectorForConnectionTypeDescriptor(typeof(VPNConnectionTypeDescriptor), false)]
    public class VPNConnector : BaseCoreConnector
    {
        public VPNConnector(ConnectionEngine engine)
            : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var vpnResult = VPNService.OpenVPN(this.Engine, connection, null);

            if (vpnResult == null || !vpnResult.Opened)
            {
                return null;
            }

            // VpnDynamicPort and ForceLocalhost are copied unchanged from the service result.
            return new ConnectionResult(ConnectionType.VPN, connection, openConnectionMode, vpnResult.Process, BusinessSessionRecordingParameters.Get())
            {
                VpnDynamicPort = vpnResult.DynamicPort,
                ForceLocalhost = vpnResult.ForceLocalhost
            };
        }
    }
}
