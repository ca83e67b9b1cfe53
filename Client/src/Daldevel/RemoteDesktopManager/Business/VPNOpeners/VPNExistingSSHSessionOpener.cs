/*
 * Uses the existing-session open and close logic unchanged, reporting the ExistingSSH application
 * on its results.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingSSHVPNTypeDescriptor))]
    public class VPNExistingSSHSessionOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.ExistingSSH;
    }
}
