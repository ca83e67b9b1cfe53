/*
 * Inherits the existing-session open and close logic unchanged and only reports ExistingSSH, which
 * the inherited code puts into each VpnResult it returns.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingSSHVPNTypeDescriptor))]
    public class VPNExistingSSHSessionOpener : VPNExistingSessionOpener
    {
        public override VPNApplication Application => VPNApplication.ExistingSSH;
    }
}
