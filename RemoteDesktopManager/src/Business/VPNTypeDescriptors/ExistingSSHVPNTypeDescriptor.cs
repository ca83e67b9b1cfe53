/*
 * Describes the existing SSH VPN application in the existing category with an SSH icon. It keeps
 * no credentials: the domain, password and user name getters always return null, and the setters
 * ignore their input, even when the connection is null.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ExistingSSHVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingSSHVPNTypeDescriptor() : base(BusinessResources.VPNApplication_SSH, SvgNames.Ssh)
        {
            Category = VPNTypeCategory.Existing;
        }

        public override VPNApplication Application => VPNApplication.SSH;

        public override bool Existing => true;

        /// <summary>
        /// Overridden to true, so this SSH type answers yes wherever the base descriptor's
        /// linkable-VPN-SSH flag is queried.
        /// </summary>
        public override bool SupportLinkableVPNSSH => true;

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
