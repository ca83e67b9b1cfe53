/*
 * Describes the RD Gateway console connection type as an embedded shell entry that supports
 * credentials, the credential repository and connection overrides. It maps the generic host,
 * domain, user name and password onto the connection's RDGateway settings. The entry's parameter
 * is just the gateway host.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDGatewayConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public RDGatewayConsoleConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_RDGatewayConsole, ConnectionType.RDGatewayConsole, SvgNames.RDGatewayConsole)
        {
            SupportConnectionOverrides = true;
            ConnectionCategory = ConnectionCategory.Shell;
            SupportConnectionOverrides = true;
            SupportCredentialRepository = true;
            SupportCredentials = true;
            SupportExternal = false;
            // Read once, when the descriptor instance is constructed.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string GetHost(Connection connection)
        {
            // Through the ?. operator, each getter in this class returns null for a null
            // connection.
            return connection?.RDGateway.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection?.RDGateway.Domain;
        }

        /// <summary>
        /// The resolving mode is not used; the stored RDGateway password is returned as it is.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            return connection?.RDGateway.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.RDGateway.Username;
        }

        /// <summary>
        /// Returns the host alone, with no port appended.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return connection?.RDGateway.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null) { return; }

            connection.RDGateway.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.RDGateway.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.RDGateway.Password = password;
            // Returns true every time the password is stored.
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.RDGateway.Username = userName;
        }
    }
}
