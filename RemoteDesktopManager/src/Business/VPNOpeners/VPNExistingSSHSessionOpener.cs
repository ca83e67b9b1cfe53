/*
 * Takes all open and close behaviour from VPNExistingSessionOpener and overrides only Application,
 * which it sets to ExistingSSHSession.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [VPNOpenerAttribute(VPNApplication.ExistingSSHSession, VPNApplicationSubType.ExistingSSHSession)]
    public class VPNExistingSSHSessionOpener : VPNExistingSessionOpener
    {
        public VPNExistingSSHSessionOpener()
        {

        }

        public override VPNApplication Application
        {
            get { return VPNApplication.ExistingSSHSession; }
        }
    }
}
