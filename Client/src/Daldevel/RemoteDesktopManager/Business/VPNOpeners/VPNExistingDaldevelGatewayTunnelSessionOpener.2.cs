/*
 * Reuses the existing-session open and close logic unchanged and only reports
 * ExistingDaldevelGatewayTunnel as its application, so the VpnResult objects it builds carry that
 * value.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingDaldevelGatewayTunnelVPNTypeDescriptor))]
    public class VPNExistingDaldevelGatewayTunnelSessionOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.ExistingDaldevelGatewayTunnel;
    }
}
