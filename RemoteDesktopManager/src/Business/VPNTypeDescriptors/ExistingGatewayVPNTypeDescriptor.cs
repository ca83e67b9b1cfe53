/*
 * Describes the gateway VPN application as an existing-category type whose credentials live in the
 * connection's shared VPN settings. The constructor passes a resource display name and a gateway
 * icon name to the base class. It then sets the category and gives the type a single "RDP"
 * keyword. The getters read Domain, Password and UserName from connection.VPN, and the setters
 * write those same fields, so a value set here is what the matching getter returns next.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ExistingGatewayVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingGatewayVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Gateway, SvgNames.Gateway)
        {
            Category = VPNTypeCategory.Existing;
            Keywords = new[] { "RDP" };
        }

        public override VPNApplication Application => VPNApplication.Gateway;

        public override bool Existing => true;
        /// <summary>
        /// A null connection yields null rather than throwing, and the password and user name
        /// getters behave the same way.
        /// </summary>
        public override string GetDomain(Connection connection)
        {
            return connection?.VPN.Domain;
        }

        public override string GetPassword(Connection connection)
        {
            return connection?.VPN.Password;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.VPN.UserName;
        }

        /// <summary>
        /// A null connection is ignored and nothing is written; the password and user name setters
        /// follow the same rule.
        /// </summary>
        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Domain = domain;
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.UserName = userName;
        }

        public override bool SupportCredentials => true;
    }
}
