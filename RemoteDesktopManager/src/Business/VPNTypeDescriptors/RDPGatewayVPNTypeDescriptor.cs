/*
 * Describes the RDP gateway VPN application as an external type whose host, domain, user name and
 * password are the gateway fields of connection.RDP. Editing through this descriptor therefore
 * changes the RDP settings themselves rather than a separate VPN record. The constructor turns off
 * embedding and gives the type a single "RDP" keyword. Each getter returns null for a null
 * connection, and each setter ignores one.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class RDPGatewayVPNTypeDescriptor : VPNTypeDescriptor
    {
        public RDPGatewayVPNTypeDescriptor() : base(BusinessResources.VPNApplication_RDPGateway, SvgNames.RDPGateway)
        {
            Category = VPNTypeCategory.External;
            CanEmbed = false;
            Keywords = new[] { "RDP" };
        }

        public override VPNApplication Application => VPNApplication.RdpGateway;

        public override bool SupportCredentials => true;

        public override string GetDomain(Connection connection)
        {
            return connection?.RDP.GatewayDomain;
        }

        /// <summary>
        /// Reads GatewayHostname, the same field SetHost writes.
        /// </summary>
        public override string GetHost(Connection connection)
        {

            return connection?.RDP.GatewayHostname;
        }

        public override string GetPassword(Connection connection)
        {

            return connection?.RDP.GatewayPassword;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.RDP.GatewayUserName;
        }

        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.RDP.GatewayDomain = domain;
        }

        /// <summary>
        /// Stores the host as given, without checks, in GatewayHostname.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.RDP.GatewayHostname = host;
        }

        /// <summary>
        /// The password goes into GatewayPassword, not into any field of connection.VPN.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.RDP.GatewayPassword = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.RDP.GatewayUserName = userName;
        }

    }
}
