namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Descriptor for Tailscale, which the front end's VPNTailscaleOpener opens through the Tailscale application. The
    /// tree has no display name or art for it, so both are the application's name.
    /// </summary>
    public class TailscaleVPNTypeDescriptor : VPNTypeDescriptor
    {
        public TailscaleVPNTypeDescriptor() : base(nameof(VPNApplication.Tailscale), nameof(VPNApplication.Tailscale))
        {
            Category = VPNTypeCategory.External;
        }

        public override VPNApplication Application => VPNApplication.Tailscale;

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
