/*
 * Opener bound by attribute to the jump-host VPN type descriptor; it reports its application as
 * RDMSession and inherits everything else.
 */
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [Client.OpenerForVPNTypeDescriptor(typeof(JumpHostVPNTypeDescriptor))]
    public class JumpHostSessionOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.RDMSession;
    }
}
