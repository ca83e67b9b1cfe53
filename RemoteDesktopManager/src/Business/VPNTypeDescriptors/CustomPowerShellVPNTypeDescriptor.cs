using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Descriptor for a VPN opened and closed by the entry's own PowerShell scripts (the front end's
    /// VPNCustomPowerShellOpener). The tree has no display name for it, so the name is the application's.
    /// </summary>
    public class CustomPowerShellVPNTypeDescriptor : VPNTypeDescriptor
    {
        public CustomPowerShellVPNTypeDescriptor() : base(nameof(VPNApplication.CustomPowerShell), SvgNames.PowerShell)
        {
        }

        public override VPNApplication Application => VPNApplication.CustomPowerShell;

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
