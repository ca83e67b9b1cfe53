/*
 * Describes the SonicWall VPN application as an external type with its own fields on
 * connection.VPN. The host is SonicServer, and the user name and password are SonicUserName and
 * SonicPassword, kept apart from the shared VPN credentials. The type has no domain: GetDomain
 * always returns null and SetDomain does nothing. Each getter returns null for a null connection,
 * and each setter ignores one.
 */
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class SonicWallVPNTypeDescriptor : VPNTypeDescriptor
    {
        public SonicWallVPNTypeDescriptor() : base(BusinessResources.VPNApplication_SonicWall, SvgNames.SonicWall)
        {
            Category = VPNTypeCategory.External;
        }
        public override VPNApplication Application => VPNApplication.SonicWall;

        /// <summary>
        /// Public constant holding the SonicWall client application name as text.
        /// </summary>
        public const string APPLICATION_NAME = "SonicWALL Mobile Connect";

        public override bool SupportCredentials => true;

        /// <summary>
        /// The host is the server typed on the type's page (SonicServer).
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection?.VPN.SonicServer;
        }

        /// <summary>
        /// Writes the same SonicServer field that GetHost reads, so a host that has been set is
        /// returned by the next GetHost call.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.SonicServer = host;
        }

        public override string GetPassword(Connection connection)
        {
            return connection?.VPN.SonicPassword;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.VPN.SonicUserName;
        }

        /// <summary>
        /// A null connection is ignored; otherwise SonicPassword is replaced, leaving the shared
        /// VPN Password unchanged.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.SonicPassword = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.SonicUserName = userName;
        }

        /// <summary>
        /// Always null, since this type keeps no domain.
        /// </summary>
        public override string GetDomain(Connection connection)
        {
            return null;
        }

        public override void SetDomain(Connection connection, string domain)
        {

        }
    }
}
