/*
 * Describes the SSH gateway VPN application in the external category. The constructor turns off
 * embedding, host repository support follows HostTypeManager, and SupportOpen is set to false.
 * Both SupportVPNOpen and SupportVPNClose return false. The password and user name setters discard
 * their values.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class SSHGatewayVPNTypeDescriptor : VPNTypeDescriptor
    {
        public SSHGatewayVPNTypeDescriptor() : base(BusinessResources.VPNApplication_SSHGateway, SvgNames.SSHGateway)
        {
            Category = VPNTypeCategory.External;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            CanEmbed = false;
            SupportOpen = false;
        }
        public override VPNApplication Application => VPNApplication.SSHGateway;

        public override bool SupportVPNClose => false;

        public override bool SupportVPNOpen => false;

        /// <summary>
        /// Ignores the password, so nothing is stored for any connection.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
          
        }

        public override void SetUserName(Connection connection, string userName)
        {
          
        }

    }
}
