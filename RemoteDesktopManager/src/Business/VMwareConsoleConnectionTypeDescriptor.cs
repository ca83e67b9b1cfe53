/*
 * Describes the VMware console connection type. The constructor marks it as a virtualization type
 * that supports credentials, the credential repository, embedded and built-in use, but not
 * external launch. The overrides route host, domain, user name and password through the
 * connection's VMWare settings. The server value serves as both the host and the connection
 * parameter.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VMwareConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public VMwareConsoleConnectionTypeDescriptor()
               : base(BusinessResources.ConnectionType_VMWareConsole, ConnectionType.VMwareConsole, SvgNames.VMWare)
        {
            SupportConnectionOverrides = true;
            ConnectionCategory = ConnectionCategory.Virtualization;

            SupportCredentialRepository = true;
            SupportEmbedded = true;
            SupportCredentials = true;
            SupportBuiltIn = true;
            SupportExternal = false;
            // The flag is copied once at construction, so later changes to
            // HostTypeManager.IsRepositorySupported do not reach this instance.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }


        public override string GetHost(Connection connection)
        {
            // The null-conditional operator makes a null connection return null instead of a
            // server.
            return connection?.VMWare.Server;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.VMWare.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Connection)
        {
            return connection.VMWare.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.VMWare.UserName;
        }

        /// <summary>
        /// Returns the same value as GetHost. For example, a server of "esx01" is reported both as
        /// the host and as the parameter.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return connection.VMWare.Server;
        }

        public override void SetHost(Connection connection, string host)
        {
            // A null connection is ignored, so nothing is stored.
            if (connection == null)
            {
                return;
            }

            connection.VMWare.Server = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            // Reports success every time, since the value is stored without any check.
            connection.VMWare.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.VMWare.UserName = userName;
        }
    }
}
