/*
 * Describes the jump host VPN application with a jump icon, flagged as existing. The constructor
 * does not set Category, so the type keeps whatever value the base constructor gives it. The
 * credential getters always return null and the setters discard their input, so this type carries
 * no domain, password or user name.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class JumpHostVPNTypeDescriptor : VPNTypeDescriptor
    {
        public JumpHostVPNTypeDescriptor() : base(BusinessResources.VPNApplication_JumpHost, SvgNames.Jump) { }

        public override VPNApplication Application => VPNApplication.JumpHost;

        public override bool Existing => true;

        public override string GetDomain(Connection connection)
        {
            return null;
        }

        public override string GetPassword(Connection connection)
        {
            return null;
        }

        public override string GetUserName(Connection connection)
        {
            return null;
        }

        public override void SetDomain(Connection connection, string domain)
        {

        }

        public override void SetPassword(Connection connection, string password)
        {

        }

        public override void SetUserName(Connection connection, string userName)
        {

        }

    }
}
