using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Descriptor for an existing CyberArk SIA session used as the VPN; the front end opens it with
    /// VPNExistingCyberArkSIAOpener, an existing-session opener. The tree has no display name for it, so the name is
    /// the application's.
    /// </summary>
    public class ExistingCyberArkSIAVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingCyberArkSIAVPNTypeDescriptor() : base(nameof(VPNApplication.ExistingCyberArkSIA), SvgNames.CyberArk)
        {
        }

        public override VPNApplication Application => VPNApplication.ExistingCyberArkSIA;

        public override bool Existing => true;

        /// <summary>
        /// No credentials of its own (the base getters answer null), so nothing is stored, as for the other
        /// types without credentials.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
        }
    }
}
