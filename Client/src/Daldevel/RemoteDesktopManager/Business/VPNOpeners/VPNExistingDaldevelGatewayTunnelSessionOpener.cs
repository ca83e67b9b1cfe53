/*
 * Uses the existing-session open and close logic unchanged, only reporting the
 * ExistingDaldevelGateway application on its results.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingDaldevelGatewayTunnelVPNTypeDescriptor))]
    public class VPNExistingDaldevelGatewayTunnelSessionOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.ExistingDaldevelGateway;
    }
}
