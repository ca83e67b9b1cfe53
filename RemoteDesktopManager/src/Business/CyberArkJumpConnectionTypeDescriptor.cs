/*
 * Describes the CyberArk jump connection type to the rest of the application. The constructor sets
 * its category and the features it supports. The overrides map the generic host, domain, user name
 * and password accessors onto the connection's CyberArkPSM settings, so values are read from and
 * written to that object directly.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkJumpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CyberArkJumpConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_CyberArkJump, ConnectionType.CyberArkJump, SvgNames.CyberArkJump)
        {
            ConnectionCategory = ConnectionCategory.Vault;
            SupportConnectionOverrides = true;
            SupportCredentialRepository = false;
            SupportCredentials = false;
            SupportExternal = false;
            SupportEmbedded = false;
            SupportOpen = false;
            // The flag is copied once when the descriptor is built, so a later change to
            // HostTypeManager.IsRepositorySupported does not reach this instance.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            IsExcludedFromFree = true;
        }

        public override string GetHost(Connection connection)
        {
            return connection.CyberArkPSM.CyberArkServer;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.CyberArkPSM.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Connection)
        {
            // A null connection yields an empty string rather than null. The resolve mode argument
            // is not consulted.
            if (connection == null)
            {
                return string.Empty;
            }

            return connection.CyberArkPSM.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.CyberArkPSM.Username;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.CyberArkPSM.CyberArkServer = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.CyberArkPSM.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            // Stores nothing and returns false when either the connection or its CyberArkPSM
            // settings are null. True means the password was written.
            if (connection?.CyberArkPSM == null)
            {
                return false;
            }

            connection.CyberArkPSM.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.CyberArkPSM.Username = userName;
        }
    }
}
