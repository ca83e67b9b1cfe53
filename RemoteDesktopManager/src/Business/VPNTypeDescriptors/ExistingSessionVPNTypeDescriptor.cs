/*
 * Describes the existing session VPN application, placed in the existing category with an
 * "existing" icon. Its credentials are the shared Domain, Password and UserName fields of
 * connection.VPN. The same fields are used by the existing gateway, Microsoft and Tunnelblick
 * descriptors, so a value written through one of them is visible through the others on the same
 * connection. The getters and setters map one to one onto those fields.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ExistingSessionVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingSessionVPNTypeDescriptor() : base(BusinessResources.VPNApplication_ExistingSession, SvgNames.Existing)
        {
            Category = VPNTypeCategory.Existing;
        }

        public override VPNApplication Application => VPNApplication.ExistingSession;

        public override bool Existing => true;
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
        /// A null connection is ignored; otherwise the value is stored as given, including null or
        /// empty, with no validation.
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
